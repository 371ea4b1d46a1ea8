/*
 * All three bindable properties share one change callback that recomputes Content. Whichever of
 * IsTicked, StartImage or CompletedImage changes, the item shows CompletedImage when ticked and
 * StartImage otherwise. Command is a plain property, so changing it raises no change notice.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRix.Ui.Views
{
	/// <summary>
	/// An item of a RadialButtonView that shows StartImage, or CompletedImage once ticked.
	/// </summary>
	public class RadialButtonItem : ContentView, IRadialButtonItem
	{
		public static readonly BindableProperty IsTickedProperty = BindableProperty.Create("IsTicked", typeof(bool), typeof(RadialButtonItem), false, BindingMode.OneWay, null, ImagesChanged);

		public static readonly BindableProperty StartImageProperty = BindableProperty.Create("StartImage", typeof(View), typeof(RadialButtonItem), default(View), BindingMode.OneWay, null, ImagesChanged);

		public static readonly BindableProperty CompletedImageProperty = BindableProperty.Create("CompletedImage", typeof(View), typeof(RadialButtonItem), default(View), BindingMode.OneWay, null, ImagesChanged);

		/// <summary>
		/// Reads the current values of all three properties rather than newValue, so the shown
		/// image always matches the tick state. For example, setting StartImage while IsTicked is
		/// true leaves Content on CompletedImage.
		/// </summary>
		private static void ImagesChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var item = (RadialButtonItem)bindable;
			item.Content = item.IsTicked ? item.CompletedImage : item.StartImage;
		}

		public bool IsTicked
		{
			get { return (bool)GetValue(IsTickedProperty); }
			set { SetValue(IsTickedProperty, value); }
		}

		public View StartImage
		{
			get { return (View)GetValue(StartImageProperty); }
			set { SetValue(StartImageProperty, value); }
		}

		public View CompletedImage
		{
			get { return (View)GetValue(CompletedImageProperty); }
			set { SetValue(CompletedImageProperty, value); }
		}

		public ICommand Command { get; set; }
	}
}

/*
 * Each bindable property's change callback pushes its value into a control that the subclass
 * returns from the abstract getters. Text goes to the label, the two flags to button visibility,
 * and the two commands to the buttons. The getters are read at the moment a value changes, so the
 * subclass must have its controls ready by then. The back-button callbacks allow a null
 * BackButton, but CloseButton and TextLabel must be non-null whenever their properties are set.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRix.Views
{
	/// <summary>
	/// The chiselled page header: a title with optional back and close buttons. Subclasses supply
	/// the controls from their XAML; a subclass without a back button returns null for it.
	/// </summary>
	public abstract class BaseChiselView : RelativeLayout
	{
		protected abstract ImageButton BackButton { get; }

		protected abstract ImageButton CloseButton { get; }

		protected abstract Label TextLabel { get; }

		/// <summary>
		/// Called with the new flag after the back button's visibility is updated, even when the
		/// subclass has no back button.
		/// </summary>
		protected virtual void OnBackButtonChanged(bool newValue)
		{
		}

		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(BaseChiselView), default(string), BindingMode.OneWay, null,
			(bindable, oldValue, newValue) => ((BaseChiselView)bindable).TextLabel.Text = (string)newValue);

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// The default is false, and callbacks fire only when the value actually changes. Until
		/// HasBackButton is set to true, the back button keeps the visibility its XAML gives it.
		/// </summary>
		public static readonly BindableProperty HasBackButtonProperty = BindableProperty.Create("HasBackButton", typeof(bool), typeof(BaseChiselView), false, BindingMode.OneWay, null, HasBackButtonChanged);

		private static void HasBackButtonChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (BaseChiselView)bindable;
			if (control.BackButton != null)
				control.BackButton.IsVisible = (bool)newValue;
			control.OnBackButtonChanged((bool)newValue);
		}

		public bool HasBackButton
		{
			get { return (bool)GetValue(HasBackButtonProperty); }
			set { SetValue(HasBackButtonProperty, value); }
		}

		public static readonly BindableProperty HasCloseButtonProperty = BindableProperty.Create("HasCloseButton", typeof(bool), typeof(BaseChiselView), false, BindingMode.OneWay, null,
			(bindable, oldValue, newValue) => ((BaseChiselView)bindable).CloseButton.IsVisible = (bool)newValue);

		public bool HasCloseButton
		{
			get { return (bool)GetValue(HasCloseButtonProperty); }
			set { SetValue(HasCloseButtonProperty, value); }
		}

		/// <summary>
		/// Handed to the buttons through ImageButton.Command's setter, which disables the button
		/// while the command runs.
		/// </summary>
		public static readonly BindableProperty BackCommandProperty = BindableProperty.Create("BackCommand", typeof(ICommand), typeof(BaseChiselView), default(ICommand), BindingMode.OneWay, null,
			(bindable, oldValue, newValue) =>
			{
				var backButton = ((BaseChiselView)bindable).BackButton;
				if (backButton != null)
					backButton.Command = (ICommand)newValue;
			});

		public ICommand BackCommand
		{
			get { return (ICommand)GetValue(BackCommandProperty); }
			set { SetValue(BackCommandProperty, value); }
		}

		public static readonly BindableProperty CloseCommandProperty = BindableProperty.Create("CloseCommand", typeof(ICommand), typeof(BaseChiselView), default(ICommand), BindingMode.OneWay, null,
			(bindable, oldValue, newValue) => ((BaseChiselView)bindable).CloseButton.Command = (ICommand)newValue);

		public ICommand CloseCommand
		{
			get { return (ICommand)GetValue(CloseCommandProperty); }
			set { SetValue(CloseCommandProperty, value); }
		}
	}
}

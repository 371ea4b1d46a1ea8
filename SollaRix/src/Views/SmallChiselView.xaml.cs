/*
 * Builds a header view on a relative layout: Container spans the full width at the top, and a
 * background image and a hero image are stacked over it, both sized to the height that
 * HeroImage.GetViewHeight computes. Three bindable properties drive the visuals: SubtitleView
 * swaps a child inside _subtitleContainer, Category picks the hero image source and shows or hides
 * the background image, and TextSize sets the font size of the label returned by TextLabel. The
 * class overrides members of BaseChiselView to expose its back button, close button and text
 * label, and to adjust the subtitle padding when the back-button state changes.
 */
using System;
using Xamarin.Forms;
using ObsaVik.ModelTypes;
using SollaRix.Extensions;

namespace SollaRix.Views
{
	public partial class SmallChiselView : BaseChiselView
	{
		/// <summary>
		/// Both paddings keep a top inset of 12; only the left inset differs, 0 when a back button
		/// is shown and 12 when it is not.
		/// </summary>
		private static readonly Thickness _paddingWithBackButton = new Thickness(0, 12, 0, 0);
		private static readonly Thickness _paddingWithoutBackButton = new Thickness(12, 12, 0, 0);

		public SmallChiselView()
		{
			InitializeComponent();

			// The height function is obtained once and shared by both hero image constraints, so
			// the background image and the hero image always get the same height.
			Func<RelativeLayout, double> heroImageHeight = HeroImage.GetViewHeight(this);

			// The null height constraint leaves Container at its own requested height, while its
			// width follows the parent.
			Children.Add(
				Container,
				Constraint.RelativeToParent(parent => { return 0; }),
				Constraint.RelativeToParent(parent => { return 0; }),
				Constraint.RelativeToParent(parent => { return parent.Width; }),
				null
			);

			// Children are added in this order so the hero images are added after Container; the
			// background takes the hero image's height, so it fills the area behind it.
			Children.Add(
				HeroBackgroundImage,
				Constraint.RelativeToParent(parent => { return 0; }),
				Constraint.RelativeToParent(parent => { return 0; }),
				Constraint.RelativeToParent(parent => { return parent.Width; }),
				Constraint.RelativeToParent(parent => { return heroImageHeight(parent); })
			);

			Children.Add(
				HeroImage,
				Constraint.RelativeToParent(parent => { return 0; }),
				Constraint.RelativeToParent(parent => { return 0; }),
				Constraint.RelativeToParent(parent => { return parent.Width; }),
				Constraint.RelativeToParent(parent => { return heroImageHeight(parent); })
			);
		}

		protected override ImageButton BackButton
		{
			get { return _backButton; }
		}

		protected override ImageButton CloseButton
		{
			get { return _closeButton; }
		}

		protected override Label TextLabel
		{
			get { return _textLabel; }
		}

		protected override void OnBackButtonChanged(bool newValue)
		{
			// For example, a true value gives padding (0, 12, 0, 0), and a false value gives (12,
			// 12, 0, 0).
			_subtitleContainer.Padding = newValue ? _paddingWithBackButton : _paddingWithoutBackButton;
		}

		#region SubtitleView property

		private static void SubtitleViewChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (bindable as SmallChiselView);
			var container = control._subtitleContainer;

			var oldView = oldValue as View;
			var newView = newValue as View;

			//Remove from old value if not null
			if (oldView != null)
			{
				// The old view is removed before the new one is added, so setting the property
				// again replaces the subtitle instead of stacking another view beside it.
				container.Children.Remove(oldView);
			}

			//Add new value to child collection
			if (newView != null)
			{
				container.Children.Add(newView);
			}
		}

		public static readonly BindableProperty SubtitleViewProperty = BindableProperty.Create("SubtitleView", typeof(View), typeof(SmallChiselView), default(View), BindingMode.OneWay, null, SubtitleViewChanged);

		public View SubtitleView
		{
			get { return (View)GetValue(SubtitleViewProperty); }
			set { SetValue(SubtitleViewProperty, value); }
		}

		#endregion SubtitleView property

		#region Category property

		private static void CategoryChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var category = (QuestionSetCategory?)newValue;
			var control = (SmallChiselView)bindable;
			control.Category = category;

			// A null category shows the fixed gradient image with the background image visible.
			// Any non-null value, None included, takes its image from GetSmallChiselImageSource
			// and hides the background image.
			if (!category.HasValue)
			{
				control.HeroImage.Source = "header_grad_d_n_a_blue.png";
				control.HeroBackgroundImage.IsVisible = true;
			}
			else
			{
				control.HeroImage.Source = category.Value.GetSmallChiselImageSource();
				control.HeroBackgroundImage.IsVisible = false;
			}

		}

		/// <summary>
		/// The default is None, not null, so an unset view starts with the category branch rather
		/// than the default image.
		/// </summary>
		public static readonly BindableProperty CategoryProperty = BindableProperty.Create("Category", typeof(QuestionSetCategory?), typeof(SmallChiselView), QuestionSetCategory.None, BindingMode.OneWay, null, CategoryChanged);

		public QuestionSetCategory? Category
		{
			get { return (QuestionSetCategory?)GetValue(CategoryProperty); }
			set { SetValue(CategoryProperty, value); }
		}

		#endregion Category property

		#region TextSize property

		private static void TextSizeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (SmallChiselView)bindable;
			// The property is declared as int, so the unboxing cast holds; for example, a size of
			// 18 becomes a FontSize of 18.0.
			var size = (int)newValue;

			control.TextLabel.FontSize = size;
		}

		public static readonly BindableProperty TextSizeProperty = BindableProperty.Create("TextSize", typeof(int), typeof(SmallChiselView), 18, BindingMode.OneWay, null, TextSizeChanged);

		public int TextSize
		{
			get { return (int)GetValue(TextSizeProperty); }
			set { SetValue(TextSizeProperty, value); }
		}


		#endregion TextSize property
	}
}

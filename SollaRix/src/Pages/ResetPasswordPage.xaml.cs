/*
 * Builds a password-reset screen whose layout is computed in code rather than in XAML. Each view
 * is added to a RelativeLayout with constraints that are functions of the parent's size, so
 * positions are recalculated on every layout pass. The logo, title, text label and email entry
 * form a chain, each placed below the previous one with RelativeToView, while the submit button is
 * anchored to the bottom. Display strings come from ObsaVik.SimpleStrings.
 */
using Xamarin.Forms;

using SollaRix.Views;
using SollaRix.Services;

using MvvmCross.Platform;

using ObsaVik;
using SollaRix.Extensions;

namespace SollaRix.Pages
{
	public partial class ResetPasswordPage : ContentPage
	{
		/// <summary>
		/// Resolved from the MvvmCross container in the constructor and read only once, for the
		/// screen height at the end.
		/// </summary>
		IDevicePropertyService _deviceProperties;

		public ResetPasswordPage ()
		{
            // Resources must be set before InitializeComponent, because the XAML resolves
            // StaticResource styles while it loads.
            Resources = Application.Current.Resources;

            InitializeComponent ();

			NavigationPage.SetHasNavigationBar (this, false);

			_deviceProperties = Mvx.Resolve<IDevicePropertyService> ();

			// The background is added first so every later child draws over it.
			RelativeLayoutPane.Children.Add (
				PageBackgroundView,
				Constraint.RelativeToParent (parent => 0),
				Constraint.RelativeToParent (parent => 0),
				Constraint.RelativeToParent (parent => parent.Width),
				Constraint.RelativeToParent (parent => parent.Height));

            #region Logo image

            // The GetViewWidth and GetViewHeight helpers return functions of the parent rather
            // than fixed numbers, so each constraint calls them with the current parent and sizes
            // follow the parent's dimensions.
            var logoImageWidth = ViewLayoutExtensions.GetViewWidth(LogoImage, RelativeLayoutPane);
            var logoImageHeight = ViewLayoutExtensions.GetViewHeight(LogoImage, RelativeLayoutPane);

            // The logo is centred horizontally at half the parent width minus half the logo width.
            // Its top margin is the height divided by 65/3; for example, a parent 650 high gives
            // 30.
            RelativeLayoutPane.Children.Add (
                LogoImage,
                Constraint.RelativeToParent (parent => parent.Width / 2 - logoImageWidth(parent) / 2),
                Constraint.RelativeToParent (parent => parent.Height / (65.0 / 3.0)), // Margin.
                Constraint.RelativeToParent (parent => logoImageWidth(parent)),     // Width.
                Constraint.RelativeToParent (parent => logoImageHeight(parent)));   // Height.
            #endregion

            #region Welcome text labels

            var pageTitleLabelWidth = ViewLayoutExtensions.GetViewWidth(PageTitleLabel, RelativeLayoutPane);
            var pageTitleLabelHeight = ViewLayoutExtensions.GetViewHeight(PageTitleLabel, RelativeLayoutPane);

            // Margins use a unit of parent width / 17.2; for example, a width of 344 gives a unit
            // of 20. The title sits one unit below the logo's bottom edge.
            RelativeLayoutPane.Children.Add(
                PageTitleLabel,
                Constraint.RelativeToParent(parent => parent.Width / 2 - pageTitleLabelWidth(parent) / 2),
                Constraint.RelativeToView(LogoImage, (parent, view) => view.Y + view.Height + 1 * (parent.Width / 17.2)), // Margin.
                Constraint.RelativeToParent(parent => pageTitleLabelWidth(parent)),
                Constraint.RelativeToParent(parent => pageTitleLabelHeight(parent)));

            // Spans the width less one unit on each side. The height is null, so the label keeps
            // its own measured height and can grow with its text.
            RelativeLayoutPane.Children.Add (
                TextLabel,
                Constraint.RelativeToParent (parent => parent.Width / 17.2),
                Constraint.RelativeToView (PageTitleLabel, (parent, view) => view.Y + view.Height + 2 * (parent.Width / 17.2)), // Margin.
                Constraint.RelativeToParent (parent => parent.Width - 2 * (parent.Width / 17.2)),
                null);
            #endregion

            #region Email entry

            var emailEntryHeight = ViewLayoutExtensions.GetViewHeight(EmailEntry, RelativeLayoutPane);

            // Uses the same side margins as the text label and sits two units below it.
            RelativeLayoutPane.Children.Add (
				EmailEntry,
				Constraint.RelativeToParent (parent => parent.Width / 17.2),
				Constraint.RelativeToView (TextLabel, (parent, view) => view.Y + view.Height + 2 * (parent.Width / 17.2)), // Margin.
				Constraint.RelativeToParent (parent => parent.Width - 2 * (parent.Width / 17.2)),
				Constraint.RelativeToParent (parent => emailEntryHeight(parent)));
			#endregion

			#region Submit button and its opaque box view background

			var submitButtonHeight = ViewLayoutExtensions.GetViewHeight(SubmitButton, RelativeLayoutPane);

			// The box view and the button share x, y and width, and the box is added first so it
			// draws behind the button. The top is height - width/(86/3) - buttonHeight; for
			// example, width 344, height 650 and button 50 give 650 - 12 - 50 = 588. The box's
			// height tracks the button's actual height.
			RelativeLayoutPane.Children.Add (
                SubmitButtonOpaqueBackgroundBoxView,
                Constraint.RelativeToParent (parent => parent.Width / 17.2),
                Constraint.RelativeToParent (parent => parent.Height - parent.Width / (86.0/3.0) - submitButtonHeight(parent)),
                Constraint.RelativeToParent (parent => parent.Width - 2 * (parent.Width / 17.2)),
                Constraint.RelativeToView (SubmitButton, (parent, view) => view.Height));

            RelativeLayoutPane.Children.Add (
				SubmitButton,
                Constraint.RelativeToParent (parent => parent.Width / 17.2),
				Constraint.RelativeToParent (parent => parent.Height - parent.Width / (86.0/3.0) - submitButtonHeight(parent)),
				Constraint.RelativeToParent (parent => parent.Width - 2 * (parent.Width / 17.2)),
				Constraint.RelativeToParent (parent => submitButtonHeight(parent)));
            #endregion

            // Text is assigned after the constraints are set up. Because the constraints are
            // evaluated during layout, they use the sizes that result from this text.
            PageTitleLabel.Text = ObsaVik.SimpleStrings.ResetPasswordLabelTitle;
			TextLabel.Text = ObsaVik.SimpleStrings.ResetPasswordLabelText;
			EmailEntry.Placeholder = ObsaVik.SimpleStrings.EmailHint;
			SubmitButton.Text = ObsaVik.SimpleStrings.ContinueButtonText;

			// The page's minimum height is pinned to the screen height so the bottom-anchored
			// submit button sits at the screen bottom even when content is short; taller content
			// still scrolls.
			ScrollPaneGrid.MinimumHeightRequest = _deviceProperties.ScreenHeightPixels;
		}
	}
}

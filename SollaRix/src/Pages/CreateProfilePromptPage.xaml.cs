/*
 * Builds a full-screen prompt page whose views come from the XAML half of this class and are all
 * placed in code on a RelativeLayout. The views stack from top to bottom: a background that fills
 * the pane, the Complete Later button near the top, the logo, a center layout holding the title,
 * and a footer holding the Continue button over a box with the same bounds. Each constraint is a
 * lambda on the parent's size, so positions are recomputed on every layout pass. Later views chain
 * off the bottom edge of earlier ones.
 */
using Xamarin.Forms;

using SollaRix.Extensions;

namespace SollaRix.Pages
{
    public partial class CreateProfilePromptPage : ContentPage
    {
        public CreateProfilePromptPage()
        {
            // This has to run first because it creates the named views that every statement below
            // uses.
            InitializeComponent();

            // Ensure index page does not have a navigation bar
            NavigationPage.SetHasNavigationBar(this, false);

            // Add and position views
            RelativeLayoutPane.Children.Add(
                PageBackgroundView,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
            );

            // Positon the complete later button
            var completeLaterButtonWidth = CompleteLaterButton.GetViewWidth(RelativeLayoutPane);
            // These extension calls return functions of the parent rather than fixed numbers, so
            // the centred x below (half the parent width minus half the button width) is
            // recomputed at each layout.
            var completeLaterButtonHeight = CompleteLaterButton.GetViewHeight(RelativeLayoutPane);

            // For a pane 650 tall, the button's top lands at about 35.
            RelativeLayoutPane.Children.Add(
                CompleteLaterButton,
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - (completeLaterButtonWidth(parent) / 2); }),
                Constraint.RelativeToParent((parent) => { return parent.Height * 0.05384615384615384; }),
                Constraint.RelativeToParent((parent) => { return completeLaterButtonWidth(parent); }),
                Constraint.RelativeToParent((parent) => { return completeLaterButtonHeight(parent); })
            );

            // Position the image
            var logoImageWidth = LogoImage.GetViewWidth(RelativeLayoutPane);
            var logoImageHeight = LogoImage.GetViewHeight(RelativeLayoutPane);

            // The logo's y is the button's laid-out bottom edge plus the parent height divided by
            // 65/8, which is 80 for a pane 650 tall. Moving or resizing the button therefore
            // shifts the logo and everything chained below it.
            RelativeLayoutPane.Children.Add(
                LogoImage,
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - (logoImageWidth(parent) / 2); }),
                Constraint.RelativeToView(CompleteLaterButton, (parent, view) => { return view.Y + view.Height + (parent.Height / (65.0 / 8.0)); }),
                Constraint.RelativeToParent((parent) => { return logoImageWidth(parent); }),
                Constraint.RelativeToParent((parent) => { return logoImageHeight(parent); })
            );

            // Position the center relative layout views
            RelativeLayoutPane.Children.Add(
                CenterRelativeLayoutView,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToView(LogoImage, (parent, view) => { return view.Y + view.Height; }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToView(LogoImage, (parent, view) => { return parent.Height - (parent.Height * 0.11538461538461539) - (view.Y + view.Height); })
            );


            // The title uses parent.Width / 17.2 as a unit. For a width of 344 the unit is 20,
            // which gives a label 184 wide and 60 tall at x 80, with its top at half the layout
            // height minus 30.
            CenterRelativeLayoutView.Children.Add(
                TitleLabel,
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - (parent.Width - 8 * (parent.Width / 17.2)) / 2; }),
                Constraint.RelativeToParent((parent) => { return parent.Height / 2 - ((3 * (parent.Width / 17.2)) / 2); }),
                Constraint.RelativeToParent((parent) => { return parent.Width - 8 * (parent.Width / 17.2); }),
                Constraint.RelativeToParent((parent) => { return 3 * (parent.Width / 17.2); })
            );

            // Position the Footer views
            RelativeLayoutPane.Children.Add(
                FooterRelativeLayoutView,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return parent.Height - (parent.Height * 0.11538461538461539); }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height * 0.11538461538461539; })
            );

            // The footer's top uses the same height fraction that the center layout subtracts from
            // its height, so the center layout ends exactly where the footer begins; change both
            // together. This box is added before the button, so it is drawn beneath it. Its height
            // is the footer height minus one width unit: a footer 344 wide and 75 tall gives a box
            // 55 tall, with 20 of margin at each side.
            FooterRelativeLayoutView.Children.Add(
                ContinueButtonOpaqueBackgroundBoxView,
                Constraint.RelativeToParent((parent) => { return parent.Width / 17.2; }),
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return parent.Width - ((2 * parent.Width) / 17.2); }),
                Constraint.RelativeToParent((parent) => { return parent.Height - (1 * parent.Width / 17.2); })
            );

            // These constraints match the box's exactly; if either set changes alone, the box no
            // longer lines up behind the button.
            FooterRelativeLayoutView.Children.Add(
                ContinueButton,
                Constraint.RelativeToParent((parent) => { return parent.Width / 17.2; }),
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return parent.Width - ((2 * parent.Width) / 17.2); }),
                Constraint.RelativeToParent((parent) => { return parent.Height - (1 * parent.Width / 17.2); })
            );

            // Set text on views
            TitleLabel.Text = "Build your profile to optimise the results";
            CompleteLaterButton.Text = "Complete Later";
            ContinueButton.Text = "Continue";
        }
    }
}

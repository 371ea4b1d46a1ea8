/*
 * A radio-style option made of an image and a label laid out side by side, driven by bindable
 * properties. Title copies its text into the label, and CheckBoxSelected swaps the image between
 * the on and off pictures. Command and TypeOfUniversity together build one tap recognizer that
 * hands the type to the command. The changed-callbacks write straight into Image and Label, which
 * the constructor creates.
 */
using ObsaVik.ViewModels;
using SollaRix.Ui.Views.Extensions;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRix.Ui.Views
{
    public class CheckBoxView : RelativeLayout
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(CheckBoxView), string.Empty, propertyChanged: TitlePropertyChanged);

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CheckBoxView)bindable;
            control.Label.Text = (string)newValue;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty TypeOfUniversityProperty =
            BindableProperty.Create("TypeOfUniversity", typeof(UniversityType), typeof(CheckBoxView), default(UniversityType), propertyChanged: TypeOfUniversityPropertyChanged);

        private static void TypeOfUniversityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The tap sends the type as its parameter, so the tap handler is made again with the new type.
            CommandChanged(bindable, null, null);
        }

        public UniversityType TypeOfUniversity
        {
            get { return (UniversityType)GetValue(TypeOfUniversityProperty); }
            set { SetValue(TypeOfUniversityProperty, value); }
        }

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof (ICommand), typeof (CheckBoxView), propertyChanged: CommandChanged);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private static void CommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CheckBoxView)bindable;
            // Clearing first keeps at most one tap recognizer, but it also drops any recognizer
            // added to this view from outside.
            control.GestureRecognizers.Clear();
            // With a null command no recognizer is added, so taps do nothing.
            if (control.Command != null)
                control.GestureRecognizers.Add(new TapGestureRecognizer { Command = control.Command, CommandParameter = control.TypeOfUniversity });
        }

        public static readonly BindableProperty CheckBoxSelectedProperty =
            BindableProperty.Create("CheckBoxSelected", typeof(bool), typeof(CheckBoxView), default(bool), propertyChanged: CheckBoxSelectedPropertyChanged);

        private static void CheckBoxSelectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CheckBoxView)bindable;
            // Any value other than true, including the default false, shows the off picture.
            if ((bool)newValue == true)
            {
                control.Image.Source = "radio_on.png";
            }
            else
            {
                control.Image.Source = "radio_off.png";
            }
        }

        public bool CheckBoxSelected
        {
            get { return (bool)GetValue(CheckBoxSelectedProperty); }
            set { SetValue(CheckBoxSelectedProperty, value); }
        }

        public CheckBoxView()
        {
            _margin = 5;

            Image = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 20,
                WidthRequest = 20
            };
            Label = new Label { Text = string.Empty};
            // The off picture is set by hand because no changed-callback runs for the default
            // value of CheckBoxSelected.
            Image.Source = "radio_off.png";
            // These helpers return functions that take the parent, so the constraints below
            // evaluate the sizes at each layout pass rather than once.
            var imageWidth = Image.GetViewWidth(this);
            var imageHeight = Image.GetViewHeight(this);

            var labelWidth = Label.GetViewWidth(this);
            var labelHeight = Label.GetViewHeight(this);

            Children.Add(Image,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => imageWidth(parent)),
                Constraint.RelativeToParent(parent => parent.Height));

            // The label sits a margin to the right of the image and is centred on it vertically:
            // with an image 20 high and a label 16 high, y is 10 - 8 = 2.
            Children.Add(Label,
                Constraint.RelativeToView(Image, (parent, view) => view.Width + _margin),
                Constraint.RelativeToView(Image, (parent, view) => view.Height / 2 - labelHeight(parent) / 2),
                Constraint.RelativeToParent(parent => labelWidth(parent)),
                Constraint.RelativeToParent(parent => parent.Height));

            // The requested size is computed once here. With an image 20 wide and a label 100
            // wide, the width is 20 + 5 + 100 = 125.
            WidthRequest = imageWidth(this) + _margin + (labelWidth(this));
            HeightRequest = imageHeight(this);
        }

        /// <summary>
        /// The gap between image and label, read by the label's x constraint on every layout.
        /// </summary>
        private double _margin;
        public Image Image;
        public Label Label;
    }
}

/*
 * Builds a tappable image: a Grid holds an Image with a transparent, borderless Button stacked
 * over it, and each bindable property forwards its value to one of the two children through its
 * change callback. The picture comes from ImageSource and Aspect, while taps go to Command and
 * CommandParameter on the Button. A command assigned through the Command property is wrapped so
 * the Button is disabled while the command runs. The width and height properties size the Button,
 * which starts at 32 by 32.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRix.Views
{
	public class ImageButton : Grid
	{
        #region ImageSource BindableProperty support

        public static readonly BindableProperty ImageSourceProperty =
			BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(ImageButton),
									default(ImageSource), BindingMode.OneWay,
									propertyChanged: ImageSourcePropertyChanged);

		public ImageSource ImageSource
		{
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}

		static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var iButton = bindable as ImageButton;
			iButton.Image.Source = newValue as ImageSource;
		}

        #endregion

        #region Command BindableProperty

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(ImageButton), default(ICommand), BindingMode.OneWay, propertyChanged: CommandPropertyChanged);

        /// <summary>
        /// Holds the command last assigned through the setter; every wrapper reads this field when
        /// it runs, so reassigning also changes what earlier wrappers call.
        /// </summary>
        private ICommand _originalCommand;

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set
            {
                _originalCommand = value;
                // The wrapper disables the Button for the length of a synchronous Execute call and
                // then re-enables it; with no command it still toggles the Button and reports that
                // it can execute.
                Command disableExecutionCommand = new Command((obj) =>
                {
                    Button.IsEnabled = false;
                    if (_originalCommand != null)
                    {
                        _originalCommand.Execute(obj);
                    }
                    Button.IsEnabled = true;
                }, (obj) => _originalCommand == null || _originalCommand.CanExecute(obj));
                // The Button asks the wrapper, so the assigned command's CanExecute and its changes
                // reach it through the wrapper.
                if (value != null)
                    value.CanExecuteChanged += (sender, e) => disableExecutionCommand.ChangeCanExecute();
                // The getter then returns the wrapper, not the assigned command; a binding set
                // straight on CommandProperty skips this setter and reaches the Button unwrapped.
                SetValue(CommandProperty, disableExecutionCommand);
            }
        }

        /// <summary>
        /// Hands whatever is stored in CommandProperty to the inner Button, which then drives
        /// execution and enabling.
        /// </summary>
        static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var iButton = bindable as ImageButton;
            iButton.Button.Command = newValue as ICommand;
        }

        #endregion

        #region CommandParameter BindableProperty

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create("CommandParameter", typeof(object), typeof(ImageButton), default(object), BindingMode.OneWay, propertyChanged: CommandParameterPropertyChanged);

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        static void CommandParameterPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var iButton = bindable as ImageButton;
            // The Button supplies this parameter to Execute and CanExecute, including the calls
            // made through the wrapper.
            iButton.Button.CommandParameter = newValue;
        }

        # endregion

        # region Aspect BindableProperty
        public static readonly BindableProperty AspectProperty =
			BindableProperty.Create("Aspect", typeof(Aspect), typeof(ImageButton), default(Aspect), BindingMode.OneWay, propertyChanged: AspectPropertyChanged);

		public Aspect Aspect
		{
			get { return (Aspect)GetValue(AspectProperty); }
			set { SetValue(AspectProperty, value); }
		}

		static void AspectPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var iButton = bindable as ImageButton;
			iButton.Image.Aspect = (Aspect)newValue;
		}
        #endregion

        #region ImageWidthRequest BindableProperty

        /// <summary>
        /// The callback sizes the Button rather than the Image; the default of 32 equals the Button
        /// size set in the constructor, because no callback runs while the value stays at its
        /// default.
        /// </summary>
        public static readonly BindableProperty ImageWidthRequestProperty =
            BindableProperty.Create("ImageWidthRequest", typeof(double), typeof(ImageButton), (double)32, BindingMode.OneWay, propertyChanged: ImageWidthRequestPropertyChanged);

        public double ImageWidthRequest
        {
            get { return (double)GetValue(ImageWidthRequestProperty); }
            set { SetValue(ImageWidthRequestProperty, value); }
        }

        static void ImageWidthRequestPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var iButton = bindable as ImageButton;
            iButton.Button.WidthRequest = (double)newValue;
        }

        #endregion

        #region ImageHeightRequest BindableProperty

        /// <summary>
        /// Like the width, this sizes the Button, here its height, with a default of 32.
        /// </summary>
        public static readonly BindableProperty ImageHeightRequestProperty =
            BindableProperty.Create("ImageHeightRequest", typeof(double), typeof(ImageButton), (double)32, BindingMode.OneWay, propertyChanged: ImageHeightRequestPropertyChanged);

        public double ImageHeightRequest
        {
            get { return (double)GetValue(ImageHeightRequestProperty); }
            set { SetValue(ImageHeightRequestProperty, value); }
        }

        static void ImageHeightRequestPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var iButton = bindable as ImageButton;
            iButton.Button.HeightRequest = (double)newValue;
        }

        #endregion


        /// <summary>
        /// Both are set once in the constructor, and the change callbacks write to them; being
        /// protected, they are also reachable from subclasses.
        /// </summary>
        protected Image Image { get; set; }
        protected Button Button { get; set; }

		public ImageButton()
		{
			Image = new Image();
			Children.Add(Image);
			Image.HorizontalOptions = LayoutOptions.Center;

            Button = new Button
            {
                BorderWidth = 0,
				BackgroundColor = Color.Transparent,
				HeightRequest = 32,
                WidthRequest = 32,
			};
			// Added after the Image, so it is drawn above it in the shared Grid cell and receives
			// the taps.
			Children.Add(Button);
        }

    }
}

/*
 * Draws a coloured test-selection button inside a RelativeLayout and restyles its XAML-defined
 * button, text, timer label and timer icon whenever a bindable property changes. Category sets the
 * colour, and TestType chooses between a filled style and a white style. TestViewModel supplies
 * the time limit shown by the timer and decides whether the whole view is visible. CategoryChanged
 * and TestViewModelChanged both read TestType, and the TestType callback restyles nothing, so
 * TestType should be set before the others. The constructor positions the timer pieces relative to
 * the button, and a click is forwarded to Command.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using SollaRix.Extensions;

namespace SollaRix.Views
{
	public partial class SelectTestButtonView : RelativeLayout
	{
		#region Dependancy Properties
		#region Text
		/// <summary>
		/// Changing Text copies the bound value into the _text label, because the label is not
		/// bound directly.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string),typeof(SelectTestButtonView), default(string), BindingMode.OneWay, null, TextChanged);

		private static void TextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((SelectTestButtonView)bindable)._text.Text = ((SelectTestButtonView)bindable).Text;
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		#endregion
		#region Category

		public static readonly BindableProperty CategoryProperty = BindableProperty.Create("Category", typeof(QuestionSetCategory), typeof(SelectTestButtonView), default(QuestionSetCategory), BindingMode.OneWay, null, CategoryChanged);

		private static void CategoryChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var bindableObject = (SelectTestButtonView)bindable;

			// The border always takes the category colour, whatever the type.
			bindableObject._mainButton.BorderColor = bindableObject.Category.GetColor();

			// Full fills the button with the category colour and uses white text; other types
			// keep a white fill with coloured text.
			if (bindableObject.TestType == QuestionSetType.Full)
			{
				bindableObject._mainButton.BackgroundColor = bindableObject.Category.GetColor();
				bindableObject._text.TextColor = Color.White;
				bindableObject._timerLabel.TextColor = Color.White;
			}
			else
			{
				bindableObject._mainButton.BackgroundColor = Color.White;
				bindableObject._text.TextColor = bindableObject.Category.GetColor();
				bindableObject._timerLabel.TextColor = bindableObject.Category.GetColor();
			}
		}

		public QuestionSetCategory Category
		{
			get { return (QuestionSetCategory)GetValue(CategoryProperty); }
			set { SetValue(CategoryProperty, value); }
		}
		#endregion
		#region TestType

		public static readonly BindableProperty TestTypeProperty = BindableProperty.Create("TestType", typeof(QuestionSetType), typeof(SelectTestButtonView), default(QuestionSetType), BindingMode.OneWay, null, TestTypeChanged);

		private static void TestTypeChanged(BindableObject bindable, object oldValue, object newValue)
		{
		}

		public QuestionSetType TestType
		{
			get { return (QuestionSetType)GetValue(TestTypeProperty); }
			set { SetValue(TestTypeProperty, value); }
		}
		#endregion
		#region TestViewModel

		public static readonly BindableProperty TestViewModelProperty = BindableProperty.Create("TestViewModel", typeof(SpecificTestViewModel), typeof(SelectTestButtonView), default(SpecificTestViewModel), BindingMode.OneWay, null, TestViewModelChanged);

		private static void TestViewModelChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var bindableObject = (SelectTestButtonView)bindable;
			var test = bindableObject.TestViewModel;

			// A null model hides the view and leaves the timer image and label as they were.
			if (test == null)
			{
				bindableObject.IsVisible = false;
				return;
			}

			// The XAML's white timer icon is kept only for Full, where it sits on the coloured
			// fill.
			if (bindableObject.TestType != QuestionSetType.Full)
			{
				bindableObject._timerImage.Source = bindableObject.Category.GetTimerImageSource();
			}

			// The timer shows only when a time is set and the type is not Example.
			var timerVisible = bindableObject.TestType != QuestionSetType.Example && test.TimePerTest > 0;
			bindableObject._timerImage.IsVisible = timerVisible;
			var timerLabel = bindableObject._timerLabel;
			timerLabel.IsVisible = timerVisible;

			string timerLabelTextFormatString = ObsaVik.SimpleStrings.SelectTestTimerLabelFormatString;
			string timerLabelText = string.Empty;
			if (test.TimePerTest <= 0)
			{
				timerLabelText = string.Empty;
			}
			// Converts seconds per test into minutes. For example, a TimePerTest of 30 gives a
			// value below 1, so the label reads "< 1 min" instead of using the format string.
			var testTimeMins = test.TimePerTest / 60;
			if (testTimeMins < 1)
			{
				timerLabelText = "< 1 min";
			}

			// When the shared string resource is null, this falls back to a format that prints the
			// minutes with up to one decimal place.
			timerLabelTextFormatString = timerLabelTextFormatString ?? "{0:0.#} mins";
			bindableObject._timerLabel.Text = string.IsNullOrEmpty(timerLabelText) ? string.Format(timerLabelTextFormatString, testTimeMins) : timerLabelText;

			// This is reached only with a non-null model, so it always makes the view visible.
			bindableObject.IsVisible = test != null;
		}

		public SpecificTestViewModel TestViewModel
		{
			get { return (SpecificTestViewModel)GetValue(TestViewModelProperty); }
			set { SetValue(TestViewModelProperty, value); }
		}
		#endregion
		#region Command

		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(SelectTestButtonView), default(ICommand), BindingMode.OneWay, null, CommandChanged);

		private static void CommandChanged(BindableObject bindable, object oldValue, object newValue)
		{
		}

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}
		#endregion
		#endregion

		public SelectTestButtonView ()
		{
			InitializeComponent ();
			// The bindable properties still hold their defaults here, so the styling matches the
			// default Category and TestType. The change callbacks run only when a later value
			// differs from these defaults.
			this._mainButton.BorderColor = Category.GetColor ();
			if (TestType == QuestionSetType.Full)
			{
				this._text.TextColor = Color.White;
				this._timerLabel.TextColor = Color.White;
				this._mainButton.BackgroundColor = Category.GetColor ();
			}
			else
			{
				this._text.TextColor = Category.GetColor ();
				this._timerLabel.TextColor = Category.GetColor ();
				this._mainButton.BackgroundColor = Color.White;
			}

			// The view starts hidden, because the default model is null, and stays hidden until a
			// TestViewModel is bound.
			IsVisible = TestViewModel != null;

			#region Timer constraints

			Func<RelativeLayout, double> timerLabelHeight = this._timerLabel.GetViewHeight(this);
			Func<RelativeLayout, double> timerLabelWidth = this._timerLabel.GetViewWidth(this);
			// Right-aligns the timer label 10 units from the parent's right edge and centres it
			// vertically on the main button. Its width and height come from the functions built
			// above and are evaluated at layout time.
			Children.Add(this._timerLabel, Constraint.RelativeToParent((parent) =>
			{
				return parent.Width - timerLabelWidth(parent) - 10;
			}), Constraint.RelativeToView(this._mainButton, (parent, view) =>
			{
				return view.Y + ((view.Height / 2) - timerLabelHeight(parent) / 2);
			}));

			Func<RelativeLayout, double> timerImageHeight = this._timerImage.GetViewHeight(this);
			Func<RelativeLayout, double> timerImageWidth = this._timerImage.GetViewWidth(this);
			// Places the icon 10 units to the left of the timer label by reading the label's X, so
			// the label's constraint must be resolved first. The icon is also centred vertically
			// on the button.
			Children.Add(this._timerImage, Constraint.RelativeToView(this._timerLabel, (parent, view) =>
			{
				return this._timerLabel.X - timerImageWidth(parent) - 10;
			}), Constraint.RelativeToView(this._mainButton, (parent, view) =>
			{
				return view.Y + ((view.Height / 2) - timerImageHeight(parent) / 2);
			}));


			#endregion
		}

		private void OnButtonClicked(object sender, EventArgs e) 
		{
			// With no Command bound, a click does nothing. Otherwise the command runs with a null
			// parameter, and CanExecute is not checked.
			if (this.Command != null)
			{
				this.Command.Execute(null);
			}
		}
	}
}

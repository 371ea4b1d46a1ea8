/*
 * Bundles a title label, an entry, a help button and a border frame into one grid, whose bindable
 * properties push values into those child controls through their change callbacks. Text flows both
 * ways: typing updates EntryText, and setting EntryText rewrites the entry. Focus events swap the
 * frame border between the two colour properties and raise EntryFieldTapped.
 */
using System.Windows.Input;
using ObsaVik.ViewModels;
using Xamarin.Forms;

namespace SollaRix.Ui.Views
{
	/// <summary>
	/// A titled entry field with an optional help button. The frame takes the selected border
	/// colour while the entry has focus. A field that lists its values (ItemsSelectable) lets the
	/// page handle the tap through EntryFieldTapped.
	/// </summary>
	public partial class TitleInfoEntryView : Grid
	{
		public TitleInfoEntryView()
		{
			InitializeComponent();

			// The round trip through EntryText stops here, because a bindable property runs its
			// change callback only when the new value differs from the old.
			_entry.TextChanged += (sender, e) => EntryText = e.NewTextValue;
			_entry.Focused += (sender, e) =>
			{
				_entryFrame.BorderColor = SelectedBorderColor;
				// Raised on every focus, whatever ItemsSelectable holds, with the inner entry as
				// the second argument.
				EntryFieldTapped?.Invoke(this, _entry);
			};
			_entry.Unfocused += (sender, e) => _entryFrame.BorderColor = UnselectedBorderColor;
		}

		public event EntryTapped EntryFieldTapped;

		public Entry TextEntryView
		{
			get { return _entry; }
		}

		public string TitleText
		{
			get { return _titleLabel.Text; }
			set { _titleLabel.Text = value; }
		}

		/// <summary>
		/// A plain property, not bindable, and not read anywhere in this class.
		/// </summary>
		public GlobalListSelectables ItemsSelectable { get; set; }

		public static readonly BindableProperty EntryTextProperty = BindableProperty.Create("EntryText", typeof(string), typeof(TitleInfoEntryView), default(string), BindingMode.TwoWay, null,
			(bindable, oldValue, newValue) => ((TitleInfoEntryView)bindable)._entry.Text = (string)newValue);

		public string EntryText
		{
			get { return (string)GetValue(EntryTextProperty); }
			set { SetValue(EntryTextProperty, value); }
		}

		public static readonly BindableProperty HelpCommandProperty = BindableProperty.Create("HelpCommand", typeof(ICommand), typeof(TitleInfoEntryView), default(ICommand), BindingMode.OneWay, null,
			(bindable, oldValue, newValue) => ((TitleInfoEntryView)bindable)._helpButton.Command = (ICommand)newValue);

		public ICommand HelpCommand
		{
			get { return (ICommand)GetValue(HelpCommandProperty); }
			set { SetValue(HelpCommandProperty, value); }
		}

		/// <summary>
		/// The callback runs only when the value changes, so while it stays at its default of true,
		/// the button's visibility is whatever the XAML gives it.
		/// </summary>
		public static readonly BindableProperty HideHelpButtonProperty = BindableProperty.Create("HideHelpButton", typeof(bool), typeof(TitleInfoEntryView), true, BindingMode.OneWay, null,
			(bindable, oldValue, newValue) => ((TitleInfoEntryView)bindable)._helpButton.IsVisible = !(bool)newValue);

		public bool HideHelpButton
		{
			get { return (bool)GetValue(HideHelpButtonProperty); }
			set { SetValue(HideHelpButtonProperty, value); }
		}

		public static readonly BindableProperty KeyboardTypeProperty = BindableProperty.Create("KeyboardType", typeof(KeyboardTypes), typeof(TitleInfoEntryView), KeyboardTypes.Default, BindingMode.OneWay, null,
			(bindable, oldValue, newValue) => ((TitleInfoEntryView)bindable)._entry.Keyboard = ToKeyboard((KeyboardTypes)newValue));

		public KeyboardTypes KeyboardType
		{
			get { return (KeyboardTypes)GetValue(KeyboardTypeProperty); }
			set { SetValue(KeyboardTypeProperty, value); }
		}

		/// <summary>
		/// Numerical maps to Keyboard.Numeric and Text to Keyboard.Text; any other value, Default
		/// included, gives Keyboard.Default.
		/// </summary>
		static Keyboard ToKeyboard(KeyboardTypes type)
		{
			switch (type)
			{
				case KeyboardTypes.Text:
					return Keyboard.Text;
				case KeyboardTypes.Numerical:
					return Keyboard.Numeric;
				default:
					return Keyboard.Default;
			}
		}

		/// <summary>
		/// No change callback, so the colour is read only when the entry gains focus; a change made
		/// while focused shows on the next focus.
		/// </summary>
		public static readonly BindableProperty SelectedBorderColorProperty = BindableProperty.Create("SelectedBorderColor", typeof(Color), typeof(TitleInfoEntryView), Color.Default);

		public Color SelectedBorderColor
		{
			get { return (Color)GetValue(SelectedBorderColorProperty); }
			set { SetValue(SelectedBorderColorProperty, value); }
		}

		/// <summary>
		/// Unlike the selected colour, this one is applied to the frame at once, even while the
		/// entry has focus.
		/// </summary>
		public static readonly BindableProperty UnselectedBorderColorProperty = BindableProperty.Create("UnselectedBorderColor", typeof(Color), typeof(TitleInfoEntryView), Color.Default, BindingMode.OneWay, null,
			(bindable, oldValue, newValue) => ((TitleInfoEntryView)bindable)._entryFrame.BorderColor = (Color)newValue);

		public Color UnselectedBorderColor
		{
			get { return (Color)GetValue(UnselectedBorderColorProperty); }
			set { SetValue(UnselectedBorderColorProperty, value); }
		}
	}

	public delegate void EntryTapped(TitleInfoEntryView sender, object objectSender);
}

namespace SollaRix
{
	/// <summary>
	/// Declared in the root namespace, unlike the types above, so it is referenced as
	/// SollaRix.ItemSelectedCallback.
	/// </summary>
	public delegate void ItemSelectedCallback(SollaRix.Ui.Views.TitleInfoEntryView receiver, object selectedItem);
}

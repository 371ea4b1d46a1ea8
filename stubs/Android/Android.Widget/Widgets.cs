// Stand-in for the Android.Widget views the app builds, inflates or touches: they keep their state and raise their
// change events when it is set.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class TextView : View
    {
        string _text;

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Hint { get; set; }

        public GravityFlags Gravity { get; set; }

        public Typeface Typeface { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class CompoundButton : Button
    {
        bool _checked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>
        /// Empty in this stub; Xamarin.Android's CheckedChangeEventArgs carries IsChecked, so here
        /// a handler can only learn the new state from the sender's Checked.
        /// </summary>
        public class CheckedChangeEventArgs : EventArgs
        {
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public virtual int Progress { get; set; }

        public Drawable IndeterminateDrawable { get; set; } = new LayerDrawable();

        public Drawable ProgressDrawable { get; set; } = new LayerDrawable();
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context)
        {
        }

        public override int Progress
        {
            get { return base.Progress; }
            set
            {
                // Unlike Android, which clamps the value to the bar's range and raises the change
                // only when the progress really changes, the stub keeps any value and raises
                // ProgressChanged on every set, even one equal to the current progress.
                base.Progress = value;
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs());
            }
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Empty in this stub, unlike Xamarin.Android's, which carries Progress, FromUser and the
        /// SeekBar.
        /// </summary>
        public class ProgressChangedEventArgs : EventArgs
        {
        }
    }
}

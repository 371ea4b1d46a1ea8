// Stand-in for Android.App.Dialog and AlertDialog: a dialog inflates its layout and, while shown, is the one on top
// of Dialog.Showing, where the launcher shows its views' texts and taps its buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog
    {
        static readonly List<Dialog> s_showing = new List<Dialog>();

        public Dialog(Context context)
        {
            Context = context;
        }

        /// <summary>The dialog on top of the screen, or null.</summary>
        public static Dialog Current
        {
            get { lock (s_showing) return s_showing.LastOrDefault(); }
        }

        public Context Context { get; }

        public Window Window { get; } = new Window();

        /// <summary>The dialog's views, as inflated or built.</summary>
        public View ContentView { get; private set; }

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));

        public void SetContentView(View view) => ContentView = view;

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public bool IsShowing
        {
            get { lock (s_showing) return s_showing.Contains(this); }
        }

        public void Show()
        {
            lock (s_showing)
                if (!s_showing.Contains(this))
                    s_showing.Add(this);
        }

        public void Dismiss()
        {
            lock (s_showing)
                s_showing.Remove(this);
        }
    }

    public class AlertDialog : Dialog
    {
        AlertDialog(Context context) : base(context)
        {
        }

        public class Builder
        {
            readonly Context _context;
            string _message, _positiveText;
            EventHandler<DialogClickEventArgs> _positiveHandler;

            public Builder(Context context)
            {
                _context = context;
            }

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _positiveText = text;
                _positiveHandler = handler;
                return this;
            }

            /// <summary>The alert: its message (android:id/message) above the positive button (android:id/button1),
            /// which runs the handler and dismisses the alert.</summary>
            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context);
                var content = new LinearLayout(_context);
                content.AddView(new TextView(_context) { Id = Resource.Id.Message, Text = _message, Visibility = _message == null ? ViewStates.Gone : ViewStates.Visible });
                var positive = new Button(_context) { Id = Resource.Id.Button1, Text = _positiveText, Visibility = _positiveText == null ? ViewStates.Gone : ViewStates.Visible };
                positive.Click += (sender, e) =>
                {
                    // The handler gets empty event args in this stub, while Xamarin.Android's
                    // DialogClickEventArgs carries which button was clicked.
                    _positiveHandler?.Invoke(dialog, new DialogClickEventArgs());
                    dialog.Dismiss();
                };
                content.AddView(positive);
                dialog.SetContentView(content);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

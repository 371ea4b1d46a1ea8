// Stand-in for Android.Text.TextChangedEventArgs: a text view's text changed (the app reads nothing from it).
using System;

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
    }
}

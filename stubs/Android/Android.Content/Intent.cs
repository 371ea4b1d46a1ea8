// Stand-in for Android.Content.Intent and the small Android.Content types the app passes around.
using System;

namespace Android.Content
{
    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        /// <summary>The activity class the intent names (a ComponentName on a device).</summary>
        public Type Component { get; }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        /// <summary>The launcher starts a new activity for every intent, so the flags are not kept.</summary>
        public Intent AddFlags(ActivityFlags flags) => this;

        /// <summary>Copies the other intent's data where this one has none, or when FillInFlags.Data asks.</summary>
        public void FillIn(Intent other, FillInFlags flags)
        {
            if (other.Data != null && (Data == null || flags.HasFlag(FillInFlags.Data)))
                Data = other.Data;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
    }

    [Flags]
    public enum FillInFlags
    {
        Data = 2,
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}

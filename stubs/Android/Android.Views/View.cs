// Stand-in for Android.Views: views keep their state (id, texts, visibility, background) for the launcher to show,
// and clicks are performed on them as a touch would.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; }

        public string ContentDescription { get; set; }

        public ViewStates Visibility { get; set; }

        public Drawable Background { get; set; }

        public event EventHandler Click;

        /// <summary>A tap on the view: runs its click handlers; false when it has none.</summary>
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public virtual View FindViewById(int id) => Id == id ? this : null;

        /// <summary>The stand-in has no frame loop, so the view is drawn at once.</summary>
        public void Invalidate() => Draw(new Canvas());

        public void Draw(Canvas canvas) => OnDraw(canvas);

        protected virtual void OnDraw(Canvas canvas)
        {
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => _children[index];

        public void AddView(View child) => _children.Add(child);

        public override View FindViewById(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
                if (child.FindViewById(id) is View found)
                    return found;
            return null;
        }
    }

    /// <summary>A dialog's window; the stand-in draws no window, so its features and background are not kept.</summary>
    public class Window
    {
        public bool RequestFeature(WindowFeatures featureId) => true;

        public void SetBackgroundDrawable(Drawable drawable)
        {
        }
    }

    [Flags]
    public enum WindowFeatures
    {
        NoTitle = 1 << 1,
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Center = 0x11,
    }
}

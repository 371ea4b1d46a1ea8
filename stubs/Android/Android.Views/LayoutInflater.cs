// Stand-in for Android.Views.LayoutInflater: builds views from the app's layout files in
// AlvoNia/Resources/layout, giving each view the id the app's Resource class has for its android:id.
using System;
using System.IO;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater
    {
        static readonly XNamespace s_android = "http://schemas.android.com/apk/res/android";

        readonly Context _context;

        LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root)
        {
            var name = _context.Resources.GetResourceEntryName(resource).ToLowerInvariant();
            var view = Create(XDocument.Load(Path.Combine(Application.AppFolder, "Resources", "layout", name + ".xml")).Root);
            root?.AddView(view);
            return view;
        }

        /// <summary>A view for the element (Button, TextView, LinearLayout...), with its id, text and visibility, and its children.</summary>
        View Create(XElement element)
        {
            var type = typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName) ?? typeof(View).Assembly.GetType("Android.Views." + element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, _context);
            var id = (string)element.Attribute(s_android + "id");
            if (id != null)
                view.Id = _context.Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", null);
            if (view is TextView textView)
                textView.Text = (string)element.Attribute(s_android + "text");
            if (Enum.TryParse((string)element.Attribute(s_android + "visibility"), true, out ViewStates visibility))
                view.Visibility = visibility;
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child));
            return view;
        }
    }
}

// Stand-in for Android.Content.Res.Resources and AssetManager: a phone's display, the app's resource ids (read from
// the Resource class its [ResourceDesigner] names) and its assets, read from AlvoNia/Assets.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources
    {
        public static Resources System { get; } = new Resources();

        /// <summary>A 1080 x 1920 phone at xxhdpi (density 3).</summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f };

        static Type s_designer;

        /// <summary>The app's Resource class, named by the application's [assembly: ResourceDesigner].</summary>
        static Type Designer => s_designer ??= AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => (Assembly: a, Attribute: a.GetCustomAttribute<ResourceDesignerAttribute>()))
            .Where(a => a.Attribute != null && a.Attribute.IsApplication)
            .Select(a => a.Assembly.GetType(a.Attribute.FullName)).First();

        /// <summary>The id of a resource such as ("msgTitle", "id"); 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var field = Designer.GetNestedTypes().FirstOrDefault(t => t.Name.Equals(defType, StringComparison.OrdinalIgnoreCase))?.GetField(name);
            return field != null ? (int)field.GetValue(null) : 0;
        }

        /// <summary>The name of a resource id, such as "activity_message" for a layout id.</summary>
        public string GetResourceEntryName(int resid) =>
            Designer.GetNestedTypes().SelectMany(t => t.GetFields()).FirstOrDefault(f => f.IsLiteral && f.FieldType == typeof(int) && (int)f.GetValue(null) == resid)?.Name
            ?? throw new NotFoundException("Resource ID #0x" + resid.ToString("x"));

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Application.AppFolder, "Assets", fileName));
    }
}

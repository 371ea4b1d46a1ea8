/*
 * XAML markup extension that replaces a resource key with its localized string from SimpleStrings,
 * in the culture reported by the platform's ILocalize service.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using ObsaVik;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRix.MarkupExtensions
{
     /// <summary>
     /// Lets the key be given positionally in XAML, so the Text property receives it without being
     /// named.
     /// </summary>
     [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo _ci;
        string _resourceId = "ObsaVik.Strings";

        public TranslateExtension()
        {
            // The app's culture from the localization service; strings are looked up in it.
            _ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            string translation = null;
            // Any lookup failure is swallowed and, like a missing entry, makes the key itself the
            // displayed text.
            try
            {
                translation = SimpleStrings.ResourceManager.GetString(Text, _ci);
            }
            catch (Exception)
            {
            }
            if (translation == null)
            {
                translation = Text;
            }

            return translation;
        }
    }
}

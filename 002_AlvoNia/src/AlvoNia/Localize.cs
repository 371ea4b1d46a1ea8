using System.Globalization;
using ObsaVik;
using Java.Util;

[assembly: Xamarin.Forms.Dependency(typeof(AlvoNia.Localize))]

namespace AlvoNia
{
    public class Localize : ILocalize
    {
        /// <summary>
        /// Java locales use underscores ("en_US") while .NET cultures use hyphens ("en-US"). An
        /// unrecognised tag makes CultureInfo throw.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            var netLocale = androidLocale.ToString().Replace("_", "-");
            return new CultureInfo(netLocale);
        }
    }
}

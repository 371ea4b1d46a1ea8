using System.Globalization;
using ObsaVik;
using Java.Util;

[assembly: Xamarin.Forms.Dependency(typeof(AlvoNia.Localize))]

namespace AlvoNia
{
    public class Localize : ILocalize
    {
        /// <summary>
        /// Java locales use underscores ("en_US") while .NET cultures use hyphens ("en-US"). A tag
        /// that .NET does not know (a script suffix such as "sr_RS_#Latn", a legacy code) gives the
        /// invariant culture.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            var netLocale = androidLocale.ToString().Replace("_", "-");
            try
            {
                return new CultureInfo(netLocale);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}

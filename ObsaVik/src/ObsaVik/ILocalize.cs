/*
 * Supplies the CultureInfo currently in effect for localization.
 */
using System.Globalization;

namespace ObsaVik
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}

// Stand-in for Java.Util.Locale: the device's locale, taken from the current culture ("en_US" for en-US).
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale
    {
        readonly string _name;

        Locale(string name)
        {
            _name = name;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentCulture.Name.Replace('-', '_'));

        public override string ToString() => _name;
    }
}

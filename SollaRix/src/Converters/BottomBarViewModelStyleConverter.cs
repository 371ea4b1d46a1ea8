/*
 * Picks a bottom-bar style from the application resources by comparing the bound page with the
 * page named in the converter parameter. The parameter has the form "prefix_PageName": when the
 * bound value names that page, "BottomBarView{prefix}SelectedStyle" is returned, otherwise
 * "BottomBarView{prefix}UnselectedStyle".
 */
using System;
using System.Globalization;
using ObsaVik.ViewModels;

using Xamarin.Forms;

namespace SollaRix.Converters
{
    public class BottomBarViewModelStyleConverter : IValueConverter
    {
        public BottomBarViewModelStyleConverter()
        {
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Style returnValue = null;
            var resourceDict = Application.Current.Resources;

            var valuePage = (BottomBarPage)Enum.Parse(typeof(BottomBarPage), value.ToString());

            // A parameter without an underscore leaves param[1] out of range, and a name that is
            // not a BottomBarPage member makes Enum.Parse throw.
            var param = parameter.ToString().Split('_');

            var pageParam = Enum.Parse(typeof(BottomBarPage), param[1].ToString());

            if (valuePage.Equals(pageParam))
                returnValue = (Style)resourceDict[string.Format("BottomBarView{0}SelectedStyle", param[0])];
            else
                returnValue = (Style)resourceDict[string.Format("BottomBarView{0}UnselectedStyle", param[0])];
            
            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

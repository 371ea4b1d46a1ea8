/*
 * Converts a bool for binding into an icon name: true gives "IconShowPassword" and false gives
 * "IconHidePassword". Default is one shared instance, and the framework's Convert override passes
 * straight to the one-argument form.
 */
using System;
using System.Resources;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ObsaVik
{
	public class HidePasswordImageValueConverter : MvxValueConverter<bool, string>
	{
		public static HidePasswordImageValueConverter Default = new HidePasswordImageValueConverter();

		public string Convert(bool value)
		{
			if (value == true)
			{
				return "IconShowPassword";
			}
			
			return "IconHidePassword";
		}

		protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
		{
			return Convert(value);
		}
	}
}

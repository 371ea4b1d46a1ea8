/*
 * Turns a bound byte array into an image source for one-way display; null gives a null source and
 * converting back throws.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    public class ByteArrayImageSourceConverter : IValueConverter {

        public ByteArrayImageSourceConverter()
		{

		}

        public object Convert (object value, Type targetType, object parameter, CultureInfo culture) {
			ImageSource returnValue = null;
			if (value != null) {
                byte[] imageAsBytes = (byte[])value;
				// The factory opens a new stream over the same array each time it is called.
				returnValue = ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
			}
            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}

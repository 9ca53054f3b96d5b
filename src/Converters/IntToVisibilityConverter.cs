/*
 * Maps a bound int to a bool for visibility bindings. Any non-zero int gives true. Zero, null or a
 * value of any other type, even a boxed long, gives false.
 */
using System;
using Xamarin.Forms;

namespace SustainableRestaurants.Converters
{
    public class IntToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool returnValue = false;

            if (value is int intValue)
            {
                returnValue = intValue != 0;
            }
            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }


    }
}

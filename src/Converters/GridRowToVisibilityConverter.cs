/*
 * Turns a bound bool plus a converter parameter into a Xamarin.Forms GridLength row height for
 * one-way bindings. Convert only acts when the value is a bool, and then hands it with the
 * parameter to SetGridRestaurantDetails, which picks a fixed absolute height from the parameter
 * text. Every other case returns a zero-height row, which collapses the row.
 */
using System;
using Xamarin.Forms;

namespace SustainableRestaurants.Converters
{
    public class GridRowToVisibilityConverter : IValueConverter
    {
        public GridRowToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Zero-height default. It stays the result for null or non-bool values, since only the
            // bool branch below replaces it.
            GridLength gridRowHeight = new GridLength(0);
            if (object.Equals(value, null))
            {
                gridRowHeight = new GridLength(0);
            }

            if (object.Equals(parameter, null))
            {
                gridRowHeight = new GridLength(0);
            }


            if (value is bool)
            {
                bool needRowHeight = (bool)value;
                gridRowHeight = SetGridRestaurantDetails(needRowHeight, parameter);
            }

            return gridRowHeight;
        }


        /// <summary>
        /// Only parameter text "16" through "28" gives a visible height, and the heights cycle 20,
        /// 15, 1, 15. For example, needRowHeight true with parameter 17 (int or string) becomes
        /// "17" through ToString and returns a 15-unit absolute row; parameter 29 returns zero.
        /// </summary>
        GridLength SetGridRestaurantDetails(bool needRowHeight, object parameter)
        {
            GridLength rowHeight = new GridLength(0);

            string flag = "";

            // A null or empty parameter leaves flag empty, so it falls to the default case and a
            // zero row. ToLower has no effect on the digit-only case labels.
            if (parameter != null && !string.IsNullOrEmpty(parameter.ToString()))
            {
                flag = parameter.ToString().ToLower();
            }

            // A false value always collapses the row, whatever the parameter.
            if (needRowHeight)
            {
                switch (flag)
                {
                    case "16":
                        rowHeight = new GridLength(20, GridUnitType.Absolute);
                        break;
                    case "17":
                        rowHeight = new GridLength(15, GridUnitType.Absolute);
                        break;
                    case "18":
                        rowHeight = new GridLength(1, GridUnitType.Absolute);
                        break;
                    case "19":
                        rowHeight = new GridLength(15, GridUnitType.Absolute);
                        break;
                    case "20":
                        rowHeight = new GridLength(20, GridUnitType.Absolute);
                        break;
                    case "21":
                        rowHeight = new GridLength(15, GridUnitType.Absolute);
                        break;
                    case "22":
                        rowHeight = new GridLength(1, GridUnitType.Absolute);
                        break;
                    case "23":
                        rowHeight = new GridLength(15, GridUnitType.Absolute);
                        break;
                    case "24":
                        rowHeight = new GridLength(20, GridUnitType.Absolute);
                        break;
                    case "25":
                        rowHeight = new GridLength(15, GridUnitType.Absolute);
                        break;
                    case "26":
                        rowHeight = new GridLength(1, GridUnitType.Absolute);
                        break;
                    case "27":
                        rowHeight = new GridLength(15, GridUnitType.Absolute);
                        break;
                    case "28":
                        rowHeight = new GridLength(20, GridUnitType.Absolute);
                        break;
                    default:
                        rowHeight = new GridLength(0);
                        break;
                }
            }
            else
            {
                rowHeight = new GridLength(0);
            }
            
            return rowHeight;
        }

        /// <summary>
        /// Calling this from a two-way binding throws NotSupportedException, so the binding must be
        /// one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Only one way bindings are supported with this converter");
        }
    }
}

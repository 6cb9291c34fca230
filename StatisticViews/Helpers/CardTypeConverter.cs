/*
 * Converts an integer card-type code into a short text label for WPF bindings, giving an empty
 * string for unknown codes; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace StatisticViews.Helpers
{
    public class CardTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing requires a boxed int, so a null value or a value of another type throws
            // here.
            var cardType = (int)value;
            return cardType switch
            {
                23701002 => "KC",
                23701003 => "KC Flexi",
                21379010 => "HC",
                43636301 => "KA",
                _ => string.Empty,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

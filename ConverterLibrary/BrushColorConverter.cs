/*
 * Converts between a solid brush and its colour for bindings. Any other value, including null or a
 * gradient brush, becomes transparent in either direction instead of throwing.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ConverterLibrary.Converters
{
    /// <summary>
    /// SolidColorBrush to its Color, and back.
    /// </summary>
    public class BrushColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is SolidColorBrush brush ? brush.Color : Colors.Transparent;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is Color color ? new SolidColorBrush(color) : Brushes.Transparent;
    }
}

/*
 * Chain converter that trims leading and trailing whitespace from a string and passes null through
 * unchanged; converting back is not supported and always throws.
 */
using System;
using System.Globalization;

namespace Prometheus.Binding.ReadOnly.BaseConverters
{
    ///<summary>
    ///Конвертер, обрезающий начальные и конечные пробелы в строке
    ///</summary>
    public class proTrimStringConverter : proChainConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            // Any non-null value that is not a string makes this cast throw InvalidCastException.
            return ((string)value).Trim();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

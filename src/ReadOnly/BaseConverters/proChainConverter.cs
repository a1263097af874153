using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Prometheus.Binding.ReadOnly.BaseConverters
{
    ///<summary>
    /// Base of the converters that can be written in XAML as markup extensions
    ///</summary>
    public abstract class proChainConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

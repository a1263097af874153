using System;
using System.Globalization;

namespace Prometheus.Binding.ReadOnly.BaseConverters
{
	///<summary>
	///Конвертер сравнения с указанным объектом
	///</summary>
	///<example>
	/// <code lang="XML" escapted="true">
	///<![CDATA[
	///<UserControl
	///	   xmlns:prometheus="clr-namespace:Prometheus.Binding;assembly=Prometheus.Binding.Silverlight">
	///	<prometheus:proForm>
	///		<TextBox Text="{Binding Login,Mode=TwoWay,prometheus:proForm.Bind=OneWay,
	///						Converter={prometheus:proIsToStringEquals EqualsTo=Test}}"/>
	///	</prometheus:proForm>
	///</UserControl>
	///]]>
	/// </code>
	///</example>
	public class proIsToStringEquals : proChainConverter
    {
        public object EqualsTo { get; set; }



        #region Common impementation

        /// <summary>
        /// Reference equality first, so two nulls, or the same object, give true.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == EqualsTo)
                return true;
            // When exactly one side is null, only an empty string on the other side counts as
            // equal; for example a null value with EqualsTo "" gives true, and with 0 gives false.
            if (value == null || EqualsTo == null)
                return string.Empty.Equals(value ?? EqualsTo);
            // Otherwise both sides are compared by their ToString text, so the number 5 equals the
            // string "5".
            return value.ToString() == EqualsTo.ToString();
        }

        /// <summary>
        /// A true input returns the text "True"; a false input returns null; a null input throws on
        /// the unboxing cast.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
                return value.ToString();
            return null;
        }
        #endregion
    }

}

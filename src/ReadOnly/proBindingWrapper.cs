using Prometheus.Binding.Core;
using System.Windows.Markup;

namespace Prometheus.Binding.ReadOnly
{
    /// <summary>
    /// Binding is the XAML content property, so a binding can be written as the element's child.
    /// </summary>
    [ContentProperty("Binding")]
    ///<summary>
    ///Класс-обертка для привязки
    ///</summary>
    ///<example>
    /// <code lang="XML" escapted="true">
    ///<![CDATA[
    ///<UserControl
    ///	   xmlns:prometheus="clr-namespace:Prometheus.Binding;assembly=Prometheus.Binding.Silverlight"
    ///	   xmlns:rulesSimple="clr-namespace:Prometheus.Binding.Validation.Rules.Simple;assembly=Prometheus.Binding.Silverlight">
    ///	<prometheus:proForm 
    ///		<TextBox Text="{Binding Login,Mode=TwoWay}" 
    ///				 prometheus:proForm.proBinding="{prometheus:proValidationBinding}">
    ///			<prometheus:proValidationBinding.Rules>
    ///				 <rulesSimple:proNotEmptyStringRule ErrorText="Введите значение"/>
    ///			</prometheus:proValidationBinding.Rules>
    ///		</TextBox>
    ///	</prometheus:proForm>
    ///</UserControl>
    ///]]>
    /// </code>
    ///</example>
    ///<seealso cref="proForm.proBindingProperty"/>
    public sealed class proBindingWrapper
    {
        /// <summary>
        /// Can be null; nothing here checks it.
        /// </summary>
        public proBindingBase Binding { get; set; }
    }
}

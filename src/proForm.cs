using System.Windows;
using Prometheus.Binding.Core;
using Prometheus.Binding.Validation;
using Prometheus.Binding.ReadOnly;

namespace Prometheus.Binding
{
    ///<summary>
    ///Основной класс, управляющий привязкой
    ///</summary>
    ///<example>
    /// <code lang="XML" escaped="true">
    ///<![CDATA[
    ///<UserControl
    ///    xmlns:a="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
    ///    xmlns:prometheus="clr-namespace:Prometheus.Binding;assembly=Prometheus.Binding.Silverlight"
    ///	   DataContext="{Binding RelativeSource={RelativeSource Self}}"
    ///    >
    ///	<prometheus:proForm>
    ///		<TextBlock Text="{Binding FirstError,Mode=TwoWay,
    ///							 prometheus:proForm.Bind=OneWayToSource,
    ///							 prometheus:proForm.BindingMode=OnUpdateCall}"/>
    ///	</prometheus:proForm>
    ///</UserControl>
    ///]]>
    /// </code>
    /// <seealso cref="proValidationForm"/>
    ///</example>
    public class proForm : proValidationForm
    {
        /// <summary>
        /// Attached property; assigning it in XAML routes through proBindingChanged into
        /// SetproBinding.
        /// </summary>
        public static readonly DependencyProperty proBindingProperty =
            DependencyProperty.RegisterAttached("proBinding", typeof(proBindingBase), typeof(proForm), new PropertyMetadata(null, proBindingChanged));
        /// <summary>
        /// The cast assumes the attached property is only set on a FrameworkElement; any other
        /// DependencyObject throws InvalidCastException here.
        /// </summary>
        private static void proBindingChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            proForm.SetproBinding((FrameworkElement)dependencyObject, (proBindingBase)dependencyPropertyChangedEventArgs.NewValue);
        }
		///<summary>
		///Интерфейс для задания привязки
		///</summary>
        public static new void SetproBinding(FrameworkElement element, proBindingBase bindingBase)
        {
            proReadOnlyForm.SetproBinding(element, bindingBase);
        }
		
		///<summary>
		///Интерфейс для закрузки привязки
		///</summary>
        public static new proBindingBase GetproBinding(FrameworkElement element)
        {
            return proReadOnlyForm.GetproBinding(element);
        }
		
		///<summary>
		///список всех привязок для контрола 
		///</summary>
        public static new proBindingBase[] GetBindingsByElement(UIElement element)
        {
            return proFormBase.GetBindingsByElement(element);
        }
    }
}

namespace Prometheus.Binding.Validation.Rules
{
	///<summary>
	///Объект для создания проверок
	///</summary>
	///<example>Для создания проверки необходимо указать
	///<code lang="XML" escapted="true">
	///<![CDATA[
	///<UserControl x:Class="SilverlightTest.MainPage"
	///	xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
	///	xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
	///	xmlns:prometheus="clr-namespace:Prometheus.Binding;assembly=Prometheus.Binding.Silverlight"
	///	xmlns:rules="clr-namespace:Prometheus.Binding.Validation.Rules;assembly=Prometheus.Binding.Silverlight"
	///	xmlns:rulesSimple="clr-namespace:Prometheus.Binding.Validation.Rules.Simple;assembly=Prometheus.Binding.Silverlight"
	///	DataContext="{Binding RelativeSource={RelativeSource Self}}">
	///	<prometheus:proForm
	///		<TextBox Text="{Binding Login, Mode=TwoWay}" 
	///				 prometheus:proForm.proBinding="{prometheus:proValidationBinding
	///													Validate=OnFocusChanged,BindingMode=OnUpdateCall,
	///													Rules={
	///														<rulesSimple:proNotEmptyStringRule />,
	///														Message='Введите значение' }}" />
	///	</prometheus:proForm>
	///</UserControl>
	///]]>
	///</code>
	///</example>
    public interface IValidationRule
    {
        /// <summary>
        /// A rule reports failure by throwing proValidationException; a normal return means the
        /// value passed. proMultiValidationRule relies on this, and any other exception type
        /// escapes it.
        /// </summary>
        void Validate(object value, object dataContext);
        /// <summary>
        /// Says whether the rule sees the raw value taken from the target or the value after
        /// conversion.
        /// </summary>
        ValidationRuleOrder ValidationOrder { get; }
    }

	///<summary>
	///Момент проверки привязки
	///</summary>
    public enum ValidationRuleOrder
    {
		///<summary>
		///До конъвертации
		///</summary>
        ValueFromTarget,
		///<summary>
		///После конъвертации
		///</summary>
        AfterConvert
    }
}

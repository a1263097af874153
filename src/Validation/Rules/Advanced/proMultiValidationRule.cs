/*
 * Composite validation rule that runs each child rule in Rules and combines the outcomes with
 * Operator, which defaults to Or. Child failures are caught as proValidationException and
 * collected. If the combined result fails, the rule throws either through its own ErrorText or
 * with a message listing every collected child message.
 */
using System.Collections.Generic;
using System.Windows.Markup;

namespace Prometheus.Binding.Validation.Rules.Advanced
{
	///<summary>
	///Расширенное правила, включающее в себя дополнительные правила
	///</summary>
	///<example>
	/// <code lang="XML" escapted="true">
	///<![CDATA[
	///<UserControl
	///	   xmlns:prometheus="clr-namespace:Prometheus.Binding;assembly=Prometheus.Binding.Silverlight"
	///	   xmlns:rules="clr-namespace:Prometheus.Binding.Validation.Rules;assembly=Prometheus.Binding.Silverlight"
	///	   xmlns:rulesSimple="clr-namespace:Prometheus.Binding.Validation.Rules.Simple;assembly=Prometheus.Binding.Silverlight">
	///	<prometheus:proForm>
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
	[ContentProperty("Rules")]
    public class proMultiValidationRule : proValidationRuleBase
    {
		///<summary>
		///Правило получения результата
		///</summary>
        public ReadOnly.proBooleanOperatorType Operator { get; set; }
        private List<IValidationRule> _rules = new List<IValidationRule>();
        public List<IValidationRule> Rules
        {
            get { return _rules; }
            set { _rules = value; }
        }
        public proMultiValidationRule()
        {
            Operator = ReadOnly.proBooleanOperatorType.Or;
            // A null ErrorText makes Validate build its message from the child messages instead of
            // calling ThrowInvalid.
            ErrorText = null;
        }

        public override void Validate(object value, object dataContext)
        {

            List<proValidationException> exceptions = new List<proValidationException>();
            // Or starts as failed and passes once any child passes; And starts as passed and fails
            // once any child throws. With no child rules, Or fails with a bare header and And
            // passes.
            bool noErrors = Operator == ReadOnly.proBooleanOperatorType.And;
            foreach (var rule in Rules)
            {
                // Only proValidationException is caught; any other exception from a child leaves
                // Validate at once and skips the remaining rules.
                try
                {
                    rule.Validate(value, dataContext);
                    if (Operator == ReadOnly.proBooleanOperatorType.Or)
                        noErrors = true;
                }
                catch (proValidationException e)
                {
                    exceptions.Add(e);
                    if (Operator == ReadOnly.proBooleanOperatorType.And)
                        noErrors = false;
                }
            }
            if (!noErrors)
            {
                if (string.IsNullOrEmpty(this.ErrorText))
                {
                    var exceptionText = "Не выполнено ни одно из условий:";
                    if (Operator == ReadOnly.proBooleanOperatorType.And)
                        exceptionText = "Не выполнено одно из условий:";
					// Example: under And, one failing child with message M gives the header, then
					// a newline, " -" and M.
					foreach (var e in exceptions)
						exceptionText += "\n -" + e.Message;
                    throw new proValidationException(this.InvalidResultType, exceptionText);
                }
                else
                    base.ThrowInvalid();
            }
        }

    }
}

namespace Prometheus.Binding.Validation.Rules.Simple
{
	///<summary>
	///Правило проверки, что значение у элемента не равно null. 
	///<remarks>Пустая строка считается корректным значением.</remarks>
	///</summary>
    public class proNotNullRule : proValidationRuleBase
    {
        public proNotNullRule()
        {
            ErrorText="You must provide a value";
        }

        public override void Validate(object value, object dataContext)
        {
            // Only null fails; an empty string is accepted.
            if (value == null)
                ThrowInvalid();
        }
    }
}

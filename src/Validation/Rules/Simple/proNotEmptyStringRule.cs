/*
 * Validation rule that fails on null or on an empty ToString text. Non-string values are judged by
 * their text, and whitespace-only text passes.
 */
namespace Prometheus.Binding.Validation.Rules.Simple
{
    ///<summary>
    /// Правило проверки, чтобы строка была не пустая
    ///</summary>
    public class proNotEmptyStringRule : proValidationRuleBase
    {
        public proNotEmptyStringRule()
        {
            ErrorText = "String must not be empty";
        }

        public override void Validate(object value, object dataContext)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
                ThrowInvalid();
        }
    }
}

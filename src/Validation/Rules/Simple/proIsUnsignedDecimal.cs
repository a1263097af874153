/*
 * Validation rule that accepts null, or text that parses as a positive decimal (or zero when
 * CanBeZero is set). Anything else fails.
 */
namespace Prometheus.Binding.Validation.Rules.Simple
{
    ///<summary>
    /// Правило проверки, на  отрицательность значения
    ///</summary>
    public class proIsUnsignedDecimal : proValidationRuleBase
    {
        public proIsUnsignedDecimal()
        {
            CanBeZero=false;
        }

        bool _canBeZero;
        /// <summary>
        /// Может ли значение быть ровно 0
        /// </summary>
        public bool CanBeZero
        {
            get { return _canBeZero; }
            set
            {
                _canBeZero = value;
                // Setting CanBeZero overwrites ErrorText, so a custom ErrorText only survives if
                // it is set after CanBeZero.
                ErrorText = value ? "Value must not be negative" : "Value must be positive";
            }
        }


        public override void Validate(object value, object dataContext)
        {
            if (value == null) return;
            decimal decimalValue;
            // The value's ToString text is parsed with the current culture; for example "-1"
            // fails, "0" fails unless CanBeZero is set, and "abc" fails.
            if (decimal.TryParse(value.ToString(), out decimalValue))
            {
                if (decimalValue < 0)
                    ThrowInvalid();
                if (decimalValue == 0 && !CanBeZero)
                    ThrowInvalid();
            }
            else
                ThrowInvalid();
        }
    }
}

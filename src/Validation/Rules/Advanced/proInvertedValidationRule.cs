/*
 * Passes only when the wrapped rule fails. A proValidationException from InvertedRule is
 * swallowed, while a successful inner validation makes ThrowInvalid run. Exceptions of any other
 * type from the inner rule propagate unchanged.
 */
using System;

namespace Prometheus.Binding.Validation.Rules.Advanced
{
    [System.Windows.Markup.ContentProperty("InvertedRule")]
    public class proInvertedValidationRule : proValidationRuleBase
    {
        public IValidationRule InvertedRule { get; set; }

        public override void Validate(object value, object dataContext)
        {
            // A missing inner rule is a configuration fault, reported on every call rather than
            // treated as valid.
            if (InvertedRule == null)
                throw new InvalidOperationException("It is neccessary to provide inverted rule");
            try
            {
                InvertedRule.Validate(value, dataContext);
            }
            catch (proValidationException)
            {
                return;
            }
            ThrowInvalid();
        }
    }
}

using System.Text.RegularExpressions;

namespace Prometheus.Binding.Validation.Rules.Simple
{
    ///<summary>
    /// Rule that the value's text matches Pattern
    ///</summary>
    public class proRegexMatchRule : proValidationRuleBase
    {
        public string Pattern { get; set; }

        string _aboutFormatText;
        /// <summary>
        /// Describes the expected format; setting it also sets ErrorText.
        /// </summary>
        public string AboutFormatText
        {
            get { return _aboutFormatText; }
            set
            {
                _aboutFormatText = value;
                ErrorText = "Value must be " + value;
            }
        }

        public override void Validate(object value, object dataContext)
        {
            if (!Regex.IsMatch(value == null ? string.Empty : value.ToString(), Pattern))
                ThrowInvalid();
        }
    }
}

namespace Prometheus.Binding.Validation.Rules
{
    ///<summary>
    /// Base of the validation rules
    ///</summary>
    public abstract class proValidationRuleBase : IValidationRule
    {
        public string ErrorText { get; set; }

        /// <summary>
        /// Type of the result a failed rule throws; Error by default.
        /// </summary>
        public proValidationResultType InvalidResultType { get; set; }

        public ValidationRuleOrder ValidationOrder { get; set; }

        public abstract void Validate(object value, object dataContext);

        protected void ThrowInvalid()
        {
            throw new proValidationException(InvalidResultType, ErrorText);
        }
    }
}

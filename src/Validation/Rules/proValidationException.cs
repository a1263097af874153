/*
 * Exception carrying a message and a result type, so a failed rule can report either an error or a
 * warning; the one-argument constructor defaults to Error.
 */
using System;

namespace Prometheus.Binding.Validation.Rules
{
    ///<summary>
    /// Error or warning found by validation
    ///</summary>
    public class proValidationException : Exception
    {
        public proValidationException(proValidationResultType type, string message)
            : base(message)
        {
            Type = type;
        }

        public proValidationException(string message)
            : this(proValidationResultType.Error, message)
        {
        }

        public proValidationResultType Type { get; private set; }
    }
}

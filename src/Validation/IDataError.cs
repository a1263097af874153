/*
 * Two small contracts: checking errors for a named property, and showing a validation exception.
 */
using Prometheus.Binding.Validation.Rules;

namespace Prometheus.Binding.Validation
{
    public interface IDataError
    {
        void CheckError(string property);
    }

    public interface IShowError
    {
        void ShowError(proValidationException error);
    }
}

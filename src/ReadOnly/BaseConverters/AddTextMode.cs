/*
 * Suffix and Prefix choose which side added text goes on.
 */
namespace Prometheus.Binding.ReadOnly.BaseConverters
{
    public enum AddTextMode
    {
        Suffix,
        Prefix
    }
}

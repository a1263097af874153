/*
 * Contract for combining an array of values into one converted result.
 */
namespace Prometheus.Binding.ReadOnly
{
    public interface IMultiConverter
    {
        object Convert(object[] values);
    }
}

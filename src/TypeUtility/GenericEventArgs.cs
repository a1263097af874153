namespace Prometheus.TypeUtility
{
    using System;

    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }
}

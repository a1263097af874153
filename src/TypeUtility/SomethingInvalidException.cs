namespace Prometheus.TypeUtility
{
    using System;

    /// <summary>
    /// Signals a value that can not be read or converted; CustomData tells the cause to the catcher.
    /// </summary>
    public class SomethingInvalidException : Exception
    {
        public SomethingInvalidException()
        {
        }

        public SomethingInvalidException(int customData)
        {
            this.CustomData = customData;
        }

        public SomethingInvalidException(Exception innerException)
            : base(null, innerException)
        {
        }

        public int CustomData { get; private set; }
    }
}

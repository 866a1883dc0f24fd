using System;

namespace Lanmerio.Common.Base.Errors.Service
{
    /// <summary>
    /// Thrown when the device's network changed while a request was running.
    /// </summary>
    public class NetworkChangedException : Exception
    {
        public NetworkChangedException()
        {
        }

        public NetworkChangedException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}

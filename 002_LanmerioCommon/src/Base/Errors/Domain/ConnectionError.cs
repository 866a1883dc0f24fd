using Lanmerio.Common.Base.Errors.Service;

namespace Lanmerio.Common.Base.Errors.Domain
{
    /// <summary>
    /// The server could not be reached.
    /// </summary>
    public class ConnectionError : DomainError
    {
        public ConnectionError()
        {
        }

        public ConnectionError(ConnectionErrorType type)
        {
            Type = type;
        }

        public ConnectionErrorType? Type { get; }
    }
}

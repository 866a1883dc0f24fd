/*
 * Network-level failure, with Type telling which connection problem was detected.
 */
namespace Lanmerio.Common.Base.Errors.Service
{
    public class ConnectionError : ServiceError
    {
        public ConnectionError(ConnectionErrorType type)
        {
            Type = type;
        }

        public ConnectionErrorType Type { get; }
    }
}

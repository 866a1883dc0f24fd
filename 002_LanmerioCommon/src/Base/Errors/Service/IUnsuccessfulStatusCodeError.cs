/*
 * A service error for a reply with an unsuccessful HTTP status code. The generic form also exposes
 * the reply body as a Content of type T.
 */
using System.Net;

namespace Lanmerio.Common.Base.Errors.Service
{
    public interface IUnsuccessfulStatusCodeError : IServiceError
    {
        string HttpMessage { get; }

        HttpStatusCode StatusCode { get; }
    }

    public interface IUnsuccessfulStatusCodeError<out T> : IUnsuccessfulStatusCodeError where T : class
    {
        T Content { get; }
    }
}

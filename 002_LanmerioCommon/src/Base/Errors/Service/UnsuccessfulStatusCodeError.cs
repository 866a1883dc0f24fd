/*
 * Represents an HTTP error response: the non-generic type keeps the status code and raw body text,
 * and the generic one adds the body parsed as T. Message and HttpMessage are set only when the
 * body is non-blank, so a blank body leaves both null unless a caller sets Message afterwards.
 */
using System.Net;

namespace Lanmerio.Common.Base.Errors.Service
{
    public class UnsuccessfulStatusCodeError : ServiceError, IUnsuccessfulStatusCodeError
    {
        public UnsuccessfulStatusCodeError(HttpStatusCode statusCode, string contentText)
        {
            StatusCode = statusCode;
            if (!string.IsNullOrWhiteSpace(contentText))
            {
                Message = contentText;
                HttpMessage = contentText;
            }
        }

        public string HttpMessage { get; private set; }

        public HttpStatusCode StatusCode { get; }
    }

    public class UnsuccessfulStatusCodeError<T> : UnsuccessfulStatusCodeError, IUnsuccessfulStatusCodeError<T> where T : class
    {
        public UnsuccessfulStatusCodeError(HttpStatusCode statusCode, string contentText, T content) : base(statusCode, contentText)
        {
            Content = content;
        }

        public T Content { get; }
    }
}

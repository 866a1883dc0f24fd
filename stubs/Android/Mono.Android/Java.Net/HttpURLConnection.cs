// Stand-in for the Android host (Mono.Android): java.net.URL and HttpURLConnection, Java's HTTP client. On
// this host it sends its request through the platform HTTP stack stand-in (AndroidMessageHandler, which
// honours LANMERIO_BACKEND_URL), when the response is first read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.Runtime;

namespace Java.Net
{
    [Register("java/net/URL")]
    public class URL : Java.Lang.Object
    {
        public URL(string spec) => Uri = new System.Uri(spec);

        internal System.Uri Uri { get; }

        public string Host => Uri.Host;

        public string Path => Uri.AbsolutePath;

        public URLConnection OpenConnection() => new HttpURLConnection(this);

        public override string ToString() => Uri.ToString();
    }

    [Register("java/net/URLConnection")]
    public abstract class URLConnection : Java.Lang.Object
    {
        protected URLConnection(URL url) => URL = url;

        public URL URL { get; }

        /// <summary>
        /// Neither DoInput nor UseCaches is read by this stub; Java honours both.
        /// </summary>
        public bool DoInput { get; set; } = true;

        public bool UseCaches { get; set; } = true;
    }

    [Register("java/net/HttpURLConnection")]
    public class HttpURLConnection : URLConnection
    {
        private static readonly HttpClient Client = new HttpClient(new Xamarin.Android.Net.AndroidMessageHandler());
        private readonly Dictionary<string, string> _requestProperties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private HttpResponseMessage _response;
        private byte[] _body;

        public HttpURLConnection(URL url) : base(url)
        {
        }

        public string RequestMethod { get; set; } = "GET";

        public void SetRequestProperty(string key, string value) => _requestProperties[key] = value;

        public HttpStatus ResponseCode => (HttpStatus)(int)Response.StatusCode;

        public string ResponseMessage => Response.ReasonPhrase;

        public string ContentEncoding => Response.Content.Headers.ContentEncoding.FirstOrDefault();

        public string ContentType => Response.Content.Headers.ContentType?.ToString();

        public IDictionary<string, IList<string>> HeaderFields
        {
            get
            {
                var fields = new Dictionary<string, IList<string>>(StringComparer.OrdinalIgnoreCase);
                // Java also puts the status line under a null key; here only the response and
                // content headers appear.
                foreach (var header in Response.Headers.Concat(Response.Content.Headers))
                    fields[header.Key] = header.Value.ToList();
                return fields;
            }
        }

        public Stream InputStream
        {
            get
            {
                // Java throws FileNotFoundException for 404 and 410; here every status of 400 or
                // more gives a plain IOException.
                if ((int)Response.StatusCode >= 400)
                    throw new Java.IO.IOException($"Server returned HTTP response code: {(int)Response.StatusCode} for URL: {URL}");
                return new MemoryStream(Body);
            }
        }

        public Stream ErrorStream => (int)Response.StatusCode >= 400 ? new MemoryStream(Body) : null;

        /// <summary>
        /// Java's connect only opens the connection; here it sends the whole request and waits for
        /// the response.
        /// </summary>
        public void Connect() => _ = Response;

        private byte[] Body => _body ??= Response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();

        private HttpResponseMessage Response
        {
            get
            {
                if (_response != null)
                    return _response;
                var request = new HttpRequestMessage(new HttpMethod(RequestMethod), URL.Uri);
                foreach (var property in _requestProperties)
                {
                    if (!request.Headers.TryAddWithoutValidation(property.Key, property.Value))
                    {
                        request.Content ??= new ByteArrayContent(Array.Empty<byte>());
                        request.Content.Headers.TryAddWithoutValidation(property.Key, property.Value);
                    }
                }
                try
                {
                    _response = Client.Send(request);
                }
                catch (HttpRequestException e)
                {
                    throw new Java.IO.IOException(e.Message, e);
                }
                return _response;
            }
        }
    }

    public enum HttpStatus
    {
        Ok = 200,
        Created = 201,
        NoContent = 204,
        MovedPerm = 301,
        MovedTemp = 302,
        NotModified = 304,
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        InternalError = 500,
        Unavailable = 503,
    }
}

namespace Java.IO
{
    [Register("java/io/IOException")]
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }

        public IOException(string message, System.Exception cause) : base(message, cause)
        {
        }
    }
}

// Stand-in for the Android host (Mono.Android): Xamarin.Android.Net.AndroidMessageHandler, the platform's
// HTTP stack, here over .NET's HttpClientHandler. The backend servers can't be had on this host: with the
// environment variable LANMERIO_BACKEND_URL set (an origin such as http://127.0.0.1:5080), each request
// whose host is not loopback goes to that origin instead, keeping its path and query; without it, requests
// go out unchanged. A request of an app process that has ended (a restart, a test's earlier app) is never
// answered: nothing of that process runs any more.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
    public class AndroidMessageHandler : HttpClientHandler
    {
        public const string BackendUrlVariable = "LANMERIO_BACKEND_URL";

        private readonly object _process = global::Android.App.AndroidHost.Process;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (_process != null && _process != global::Android.App.AndroidHost.Process)
                return new TaskCompletionSource<HttpResponseMessage>().Task;
            Redirect(request);
            return base.SendAsync(request, cancellationToken);
        }

        protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Redirect(request);
            return base.Send(request, cancellationToken);
        }

        /// <summary>Points a request for a remote host at the backend stand-in named by LANMERIO_BACKEND_URL.</summary>
        internal static void Redirect(HttpRequestMessage request)
        {
            var backend = Environment.GetEnvironmentVariable(BackendUrlVariable);
            var uri = request.RequestUri;
            if (string.IsNullOrWhiteSpace(backend) || uri == null || !uri.IsAbsoluteUri || IsLoopback(uri.Host))
                return;
            var origin = new Uri(backend.Trim(), UriKind.Absolute);
            request.RequestUri = new UriBuilder(uri)
            {
                Scheme = origin.Scheme,
                Host = origin.Host,
                Port = origin.Port,
            }.Uri;
        }

        private static bool IsLoopback(string host) =>
            string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
            || (IPAddress.TryParse(host.Trim('[', ']'), out var address) && IPAddress.IsLoopback(address));
    }
}

using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Networking;

/// <summary>
/// HttpClient whose requests follow the current environment: the base address is taken from the
/// provider when the client is built, and each request made against it is moved onto the base URL
/// of the environment current at send time.
/// </summary>
public class EnvironmentHttpClient : HttpClient
{
    public EnvironmentHttpClient(
        IEnvironmentBaseUrlProvider baseUrlProvider,
        IEnvironmentManager environmentManager,
        HttpMessageHandler innerHandler)
        : this(new EnvironmentUrlHandler(baseUrlProvider, environmentManager, innerHandler))
    {
    }

    private EnvironmentHttpClient(EnvironmentUrlHandler handler)
        : base(handler, disposeHandler: false)
    {
        BaseAddress = handler.InitialBaseAddress;
    }

    /// <summary>
    /// Rewrites the start of each request URI from the base URL the client was built with to the
    /// base URL of the current environment; the shared inner handler is never disposed here.
    /// </summary>
    private sealed class EnvironmentUrlHandler : DelegatingHandler
    {
        private readonly IEnvironmentBaseUrlProvider _baseUrlProvider;
        private readonly IEnvironmentManager _environmentManager;

        public Uri InitialBaseAddress { get; }

        public EnvironmentUrlHandler(
            IEnvironmentBaseUrlProvider baseUrlProvider,
            IEnvironmentManager environmentManager,
            HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
            _baseUrlProvider = baseUrlProvider;
            _environmentManager = environmentManager;
            InitialBaseAddress = ToBaseUri(baseUrlProvider.BaseUrlForEnvironment(environmentManager.CurrentEnvironment));
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var current = ToBaseUri(_baseUrlProvider.BaseUrlForEnvironment(_environmentManager.CurrentEnvironment)).AbsoluteUri.TrimEnd('/');
            var initial = InitialBaseAddress.AbsoluteUri.TrimEnd('/');
            var uri = request.RequestUri?.AbsoluteUri;

            if (uri != null
                && !string.Equals(current, initial, StringComparison.OrdinalIgnoreCase)
                && uri.StartsWith(initial, StringComparison.OrdinalIgnoreCase)
                && (uri.Length == initial.Length || "/?#".IndexOf(uri[initial.Length]) >= 0))
            {
                request.RequestUri = new Uri(current + uri.Substring(initial.Length));
            }

            return base.SendAsync(request, cancellationToken);
        }

        /// <summary>
        /// Refit joins the base path and the method path itself, so the base URL is kept without a
        /// trailing slash.
        /// </summary>
        private static Uri ToBaseUri(string url) => new(url.TrimEnd('/'));
    }
}

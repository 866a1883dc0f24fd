/*
 * HTTP handler used through IHttpMessageHandler. It turns off the proxy, enables cookies from a
 * shared container, and accepts gzip and deflate. When the pinner is enabled, it adds a
 * certificate check per host.
 */
namespace Lanmerio.Android.Common.Network;

using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Android.Net;
using System.Security.Cryptography.X509Certificates;
using System.Reactive;
using System.Threading;
using Lanmerio.Common.Networking;
using System.Net.Security;

internal sealed class LanmerioMessageHandler : AndroidMessageHandler, IHttpMessageHandler
{
    private readonly ICertificatePinner _certificatePinner;

    public LanmerioMessageHandler(ICertificatePinner certificatePinner, CookieContainer cookieContainer)
    {
        _certificatePinner = certificatePinner;

        UseProxy = false;
        UseCookies = true;
        CookieContainer = cookieContainer;
        AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        
        if (certificatePinner.IsEnabled)
            ServerCertificateCustomValidationCallback = OnValidationCallback;
    }

    /// <summary>
    /// A host with no pin, or whose chain does not match its pin, is forced to fail. A pinned host
    /// that matches still fails if the platform already reported an SSL error.
    /// </summary>
    private bool OnValidationCallback(
        HttpRequestMessage message,
        X509Certificate2 certificate,
        X509Chain chain,
        SslPolicyErrors errors)
    {
        if (!_certificatePinner.IsHavePinFor(message.RequestUri.Host))
            errors = SslPolicyErrors.RemoteCertificateNameMismatch;
        
        else if (!_certificatePinner.IsPinned(message.RequestUri.Host, chain.ChainPolicy.ExtraStore.Cast<X509Certificate2>()))
            errors = SslPolicyErrors.RemoteCertificateNameMismatch;
    
        return errors == SslPolicyErrors.None;
    }

    /// <summary>
    /// The explicit interface member forwards to the inherited SendAsync, so callers using the
    /// interface go through the same pipeline.
    /// </summary>
    Task<HttpResponseMessage> IHttpMessageHandler.SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        return SendAsync(request, cancellationToken);
    }
}

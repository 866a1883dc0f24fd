/*
 * Declares a disposable asynchronous sender that takes an HttpRequestMessage and returns an
 * HttpResponseMessage.
 */
namespace Lanmerio.Common.Networking;

public interface IHttpMessageHandler: IDisposable
{
    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);
}

using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Recommendations;

/// <summary>
/// HTTP handler of the recommendation clients: sends through the app's common handler and logs
/// every answer that is not a success.
/// </summary>
public class RocketRetailRequestInterceptor : DelegatingHandler
{
    private readonly ILogService _logService;

    public RocketRetailRequestInterceptor(CoreHttpMessageHandler innerHandler, ILogService logService) : base(innerHandler)
    {
        _logService = logService;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            _logService.Log(nameof(RocketRetailRequestInterceptor),
                $"{request.Method} {request.RequestUri?.AbsolutePath}: {(int)response.StatusCode}",
                logLevel: LogLevel.Error,
                logType: LogType.ApiRequest,
                systemType: SystemType.RocketRetail);
        }

        return response;
    }
}

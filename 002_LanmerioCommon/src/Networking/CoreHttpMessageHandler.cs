using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Networking;

/// <summary>
/// The one message handler every API client sends through: each request and response is written
/// to the log, a failed send is reported to the error tracker and rethrown, and the request itself
/// goes out through the platform handler. The log service itself talks to the backend through
/// this handler, so the logging parts are resolved lazily, on the first request.
/// </summary>
public class CoreHttpMessageHandler : HttpMessageHandler
{
    private readonly IHttpMessageHandler _platformHandler;
    private readonly Lazy<RequestLoggingProcessor> _requestLoggingProcessor;
    private readonly Lazy<ErrorTracker> _errorTracker;

    public CoreHttpMessageHandler(
        IHttpMessageHandler platformHandler,
        Lazy<RequestLoggingProcessor> requestLoggingProcessor,
        Lazy<ErrorTracker> errorTracker)
    {
        _platformHandler = platformHandler;
        _requestLoggingProcessor = requestLoggingProcessor;
        _errorTracker = errorTracker;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        try
        {
            return await _requestLoggingProcessor.Value
                .SendRequestWithLogging(r => _platformHandler.SendAsync(r, cancellationToken), request)
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _errorTracker.Value.Track(request, e);
            throw;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            _platformHandler.Dispose();

        base.Dispose(disposing);
    }
}

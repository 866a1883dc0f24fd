using System;
using System.Collections.Generic;
using System.Net.Http;
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.Logs;

namespace Lanmerio.Common.Networking;

/// <summary>
/// Reports requests that failed with an exception: to the log as an API error and, unless the
/// request was cancelled, to DevAnalytics as a non-fatal error.
/// </summary>
public class ErrorTracker
{
    private readonly ILogService _logService;

    public ErrorTracker(ILogService logService)
    {
        _logService = logService;
    }

    public void Track(HttpRequestMessage request, Exception exception)
    {
        var name = $"{request.Method} {request.RequestUri}";
        _logService.LogError(name, exception.ToString(), LogType.ApiRequest, SystemType.MobileApp);

        if (exception is OperationCanceledException)
            return;

        DevAnalytics.Report(name, exception, new Dictionary<string, string>
        {
            ["host"] = request.RequestUri?.Host ?? string.Empty
        });
    }
}

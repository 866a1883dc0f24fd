/*
 * Maps each known environment to the AppMetrica API base URL, which is the same for all three; any
 * other value throws NotImplementedException.
 */
using Lanmerio.Common.Networking;
using System;

namespace Lanmerio.Common.Analytics.YandexAppMetrica;

internal class MetricaBaseUrlProvider : IEnvironmentBaseUrlProvider 
{
    public string BaseUrlForEnvironment(Networking.Environment env) => env switch
    {
        Networking.Environment.Production => "https://api.appmetrica.yandex.com",
        Networking.Environment.Test => "https://api.appmetrica.yandex.com",
        Networking.Environment.Dev => "https://api.appmetrica.yandex.com",
        _ => throw new NotImplementedException()
    };
};

using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Streams;

/// <summary>
/// Base URL of the live streams service; the same host serves every environment.
/// </summary>
internal class StreamBaseUrlProvider : IEnvironmentBaseUrlProvider
{
    public string BaseUrlForEnvironment(Environment env) => "https://api.streams.example";
}

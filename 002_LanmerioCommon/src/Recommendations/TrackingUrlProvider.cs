using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Recommendations;

/// <summary>
/// Base URL of the recommendation service for tracking events; the same host serves every environment.
/// </summary>
internal class TrackingUrlProvider : IEnvironmentBaseUrlProvider
{
    public string BaseUrlForEnvironment(Environment env) => "https://tracking.recommendations.example/api/1.0/event";
}

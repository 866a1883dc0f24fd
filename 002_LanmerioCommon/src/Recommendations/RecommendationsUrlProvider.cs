using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Recommendations;

/// <summary>
/// Base URL of the recommendation service for recommendation queries; the same host serves every environment.
/// </summary>
internal class RecommendationsUrlProvider : IEnvironmentBaseUrlProvider
{
    public string BaseUrlForEnvironment(Environment env) => "https://api.recommendations.example/api/2.0/recommendation";
}

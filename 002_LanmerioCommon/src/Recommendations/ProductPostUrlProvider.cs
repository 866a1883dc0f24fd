using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Recommendations;

/// <summary>
/// Base URL of the recommendation service for product posts; the same host serves every environment.
/// </summary>
internal class ProductPostUrlProvider : IEnvironmentBaseUrlProvider
{
    public string BaseUrlForEnvironment(Environment env) => "https://api.recommendations.example/api/1.0/partner";
}

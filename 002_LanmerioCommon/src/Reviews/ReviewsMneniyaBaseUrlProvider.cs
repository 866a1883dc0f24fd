using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Reviews;

/// <summary>
/// The external reviews service has one address for every environment.
/// </summary>
public class ReviewsMneniyaBaseUrlProvider : IEnvironmentBaseUrlProvider
{
    public string BaseUrlForEnvironment(Environment env) => "https://api.reviews.example";
}

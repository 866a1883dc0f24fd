/*
 * Picks a base URL for a build environment. Production gets its own host, and DevOps, Test, Dev
 * and Stage_1 through Stage_15 share a second host.
 */
using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Analytics.Digenetica;

internal class LoymaxBaseUrlProvider : IEnvironmentBaseUrlProvider
{
    /// <summary>
    /// Any environment not listed throws NotImplementedException.
    /// </summary>
    public string BaseUrlForEnvironment(Environment env) => env switch
    {
        Environment.Production => "https://smc-prod-api.loyalty.example",
        Environment.DevOps or Environment.Test or Environment.Dev or Environment.Stage_1 or Environment.Stage_2 or Environment.Stage_3 or Environment.Stage_4 or Environment.Stage_5 or Environment.Stage_6 or Environment.Stage_7 or Environment.Stage_8 or Environment.Stage_9 or Environment.Stage_10 or Environment.Stage_11 or Environment.Stage_12 or Environment.Stage_13 or Environment.Stage_14 or Environment.Stage_15 => "https://smc-api.loyalty.example",
        _ => throw new NotImplementedException()
    };
}

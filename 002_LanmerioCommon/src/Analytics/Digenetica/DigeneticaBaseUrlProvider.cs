/*
 * Picks the tracking host for a build environment. Production gets its own host, and DevOps, Test,
 * Dev and Stage_1 through Stage_15 share a development host.
 */
using Lanmerio.Common.Analytics.Digenetica;
using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Analytics.Digenetica;

internal class DigeneticaBaseUrlProvider : IEnvironmentBaseUrlProvider
{
    /// <summary>
    /// Any other environment value throws NotImplementedException, so a new environment must be
    /// added to one of the arms before use.
    /// </summary>
    public string BaseUrlForEnvironment(Environment env) => env switch
    {
        Environment.Production => "https://tracking-app.diginetica.net",
        Environment.DevOps or Environment.Test or Environment.Dev or Environment.Stage_1 or Environment.Stage_2 or Environment.Stage_3 or Environment.Stage_4 or Environment.Stage_5 or Environment.Stage_6 or Environment.Stage_7 or Environment.Stage_8 or Environment.Stage_9 or Environment.Stage_10 or Environment.Stage_11 or Environment.Stage_12 or Environment.Stage_13 or Environment.Stage_14 or Environment.Stage_15 => "https://tracking-dev.diginetica.net",
        _ => throw new NotImplementedException()
    };
}

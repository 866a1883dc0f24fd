using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Analytics.Loymax;

/// <summary>
/// Which app environment the loyalty platform's test (UAT) account belongs to.
/// </summary>
public static class EnvironmentType
{
    public const Environment Uat = Environment.Test;
}

/*
 * Maps each value of the networking Environment enum to the base address of the dynamic feedback
 * API. The dependency registry hands this provider to the HTTP client, which uses it to pick where
 * requests go.
 */
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.DynamicFeedback;

internal class DymanicFeedbackBaseUrlProvider : IEnvironmentBaseUrlProvider
{
    /// <summary>
    /// Returns a fixed string for each environment and reads no state, so repeated calls always
    /// agree. Test and Dev resolve to the same base as Stage_1, and the production entry has a
    /// different path shape from the numbered stage entries.
    /// </summary>
    public string BaseUrlForEnvironment(Environment env)
    {
        // Any enum value not listed, including one added to Environment later, falls to the
        // discard arm and throws NotSupportedException. A new environment therefore needs its own
        // arm here before feedback requests can be made in it.
        return env switch
        {
            Environment.Production => "https://mobile.retail.example/ecom", //Продуктивные
            Environment.DevOps => "https://api-devops-1.feature.retail-dev.example/v1", //Стадовские
            Environment.Test => "https://api-stage-1.feature.retail-dev.example/v1",
            Environment.Dev => "https://api-stage-1.feature.retail-dev.example/v1",
            Environment.Stage_1 => "https://api-stage-1.feature.retail-dev.example/v1",
            Environment.Stage_2 => "https://api-stage-2.feature.retail-dev.example/v1",
            Environment.Stage_3 => "https://api-stage-3.feature.retail-dev.example/v1",
            Environment.Stage_4 => "https://api-stage-4.feature.retail-dev.example/v1",
            Environment.Stage_5 => "https://api-stage-5.feature.retail-dev.example/v1",
            Environment.Stage_6 => "https://api-stage-6.feature.retail-dev.example/v1",
            Environment.Stage_7 => "https://api-stage-7.feature.retail-dev.example/v1",
            Environment.Stage_8 => "https://api-stage-8.feature.retail-dev.example/v1",
            Environment.Stage_9 => "https://api-stage-9.feature.retail-dev.example/v1",
            Environment.Stage_10 => "https://api-stage-10.feature.retail-dev.example/v1",
            Environment.Stage_11 => "https://api-stage-11.feature.retail-dev.example/v1",
            Environment.Stage_12 => "https://api-stage-12.feature.retail-dev.example/v1",
            Environment.Stage_13 => "https://api-stage-13.feature.retail-dev.example/v1",
            Environment.Stage_14 => "https://api-stage-14.feature.retail-dev.example/v1",
            Environment.Stage_15 => "https://api-stage-15.feature.retail-dev.example/v1",
            _ => throw new NotSupportedException()
        };
    }
}

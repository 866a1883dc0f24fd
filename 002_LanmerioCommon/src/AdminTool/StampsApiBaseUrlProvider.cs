/*
 * Chooses the content API base URL for the configured networking environment. Production, Test and
 * Dev share the /ecom/content path on separate hosts. Each of the fourteen numbered stage
 * environments has its own host with a /v1/content path.
 */
using System;
using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.AdminTool
{
    public class StampsApiBaseUrlProvider : IEnvironmentBaseUrlProvider
    {
        /// <summary>
        /// Any Environment value without an arm throws NotSupportedException, so an environment
        /// member needs a URL here before it can be used.
        /// </summary>
        public string BaseUrlForEnvironment(Environment env) =>
            env switch
            {
                Environment.Production => "https://mobile.retail.example/ecom/content",
                Environment.Test => "https://test-mobile.retail.example/ecom/content",
                Environment.Dev => "https://epromo.retail.example/ecom/content",
                Environment.Stage_1 => "https://api-stage-1.feature.example/v1/content",
                Environment.Stage_2 => "https://api-stage-2.feature.example/v1/content",
                Environment.Stage_3 => "https://api-stage-3.feature.example/v1/content",
                Environment.Stage_4 => "https://api-stage-4.feature.example/v1/content",
                Environment.Stage_5 => "https://api-stage-5.feature.example/v1/content",
                Environment.Stage_6 => "https://api-stage-6.feature.example/v1/content",
                Environment.Stage_7 => "https://api-stage-7.feature.example/v1/content",
                Environment.Stage_8 => "https://api-stage-8.feature.example/v1/content",
                Environment.Stage_9 => "https://api-stage-9.feature.example/v1/content",
                Environment.Stage_10 => "https://api-stage-10.feature.example/v1/content",
                Environment.Stage_11 => "https://api-stage-11.feature.example/v1/content",
                Environment.Stage_12 => "https://api-stage-12.feature.example/v1/content",
                Environment.Stage_13 => "https://api-stage-13.feature.example/v1/content",
                Environment.Stage_14 => "https://api-stage-14.feature.example/v1/content",
                _ => throw new NotSupportedException(),
            };
    }
}

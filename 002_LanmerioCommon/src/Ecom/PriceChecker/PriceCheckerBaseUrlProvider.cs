/*
 * Maps each networking environment to the base URL that the price checker REST client is built on.
 * PriceCheckerDependencyRegistry uses it for IPriceCheckerApi.
 */
using System;
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Ecom.PriceChecker;

internal class PriceCheckerBaseUrlProvider : IEnvironmentBaseUrlProvider
{
    public string BaseUrlForEnvironment(Networking.Environment env)
    {
        // Production, Test and Dev each have their own host and path. DevOps and Stage_1 to
        // Stage_15 share one versioned pattern in which only the number changes, so Stage_7 maps
        // to the stage-7 host. Any enum value without a case here throws NotSupportedException
        // when a URL is requested, so a new environment needs its own line.
        return env switch
        {
            Networking.Environment.Production => "https://mobile.retailer.example/ecom",
            Networking.Environment.DevOps => "https://api-devops-1.feature.agency.example/v1",

            Networking.Environment.Test => "https://test-mobile.delivery.retailer.example/ecom",
            Networking.Environment.Dev => "https://epromo.delivery.retailer.example/poca/api",

            Networking.Environment.Stage_1 => "https://api-stage-1.feature.agency.example/v1",
            Networking.Environment.Stage_2 => "https://api-stage-2.feature.agency.example/v1",
            Networking.Environment.Stage_3 => "https://api-stage-3.feature.agency.example/v1",
            Networking.Environment.Stage_4 => "https://api-stage-4.feature.agency.example/v1",
            Networking.Environment.Stage_5 => "https://api-stage-5.feature.agency.example/v1",
            Networking.Environment.Stage_6 => "https://api-stage-6.feature.agency.example/v1",
            Networking.Environment.Stage_7 => "https://api-stage-7.feature.agency.example/v1",
            Networking.Environment.Stage_8 => "https://api-stage-8.feature.agency.example/v1",
            Networking.Environment.Stage_9 => "https://api-stage-9.feature.agency.example/v1",
            Networking.Environment.Stage_10 => "https://api-stage-10.feature.agency.example/v1",
            Networking.Environment.Stage_11 => "https://api-stage-11.feature.agency.example/v1",
            Networking.Environment.Stage_12 => "https://api-stage-12.feature.agency.example/v1",
            Networking.Environment.Stage_13 => "https://api-stage-13.feature.agency.example/v1",
            Networking.Environment.Stage_14 => "https://api-stage-14.feature.agency.example/v1",
            Networking.Environment.Stage_15 => "https://api-stage-15.feature.agency.example/v1",
            _ => throw new NotSupportedException()
        };
    }
}

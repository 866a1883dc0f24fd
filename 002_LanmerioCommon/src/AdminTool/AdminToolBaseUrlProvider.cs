/*
 * Maps each networking environment to the base URL the admin tool calls. Production and Dev each
 * get their own host, while DevOps, Test and the fifteen Stage values all share a single test
 * host. The mapping is a pure switch with no state, so the same environment always yields the same
 * string.
 */
using System;
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.AdminTool
{
    internal class AdminToolBaseUrlProvider : IEnvironmentBaseUrlProvider
    {

        /// <summary>
        /// Any environment value without an arm here, including one added to the enum later, throws
        /// NotSupportedException instead of falling back to a default URL, so each new environment
        /// needs its own entry.
        /// </summary>
        public string BaseUrlForEnvironment(Networking.Environment env)
        {
            // A switch expression keeps every environment and its URL on one line, which makes the
            // shared test host easy to spot; for example, Stage_7 and Test both resolve to the
            // same string.
            return env switch
            {
                Networking.Environment.Production => "https://mobile.shop.example/v2/api",
                Networking.Environment.DevOps   => "https://test-mobile.shop.example/api",
                Networking.Environment.Test     => "https://test-mobile.shop.example/api",
                Networking.Environment.Dev      => "https://epromo.shop.example/api",

                Networking.Environment.Stage_1  => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_2  => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_3  => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_4  => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_5  => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_6  => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_7  => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_8  => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_9  => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_10 => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_11 => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_12 => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_13 => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_14 => "https://test-mobile.shop.example/api",
                Networking.Environment.Stage_15 => "https://test-mobile.shop.example/api",

                _ => throw new NotSupportedException()
            };
        }
    }
}

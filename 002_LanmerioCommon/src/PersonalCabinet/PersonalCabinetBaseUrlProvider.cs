/*
 * Maps each environment value to the personal cabinet base URL that callers use as the root of
 * their requests. Production has its own host and Dev has a separate one. DevOps, Test and all
 * fifteen Stage values share a single test host. Any value not listed in the switch throws instead
 * of silently falling back to a default.
 */
using System;
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.PersonalCabinet;

internal class PersonalCabinetBaseUrlProvider : IEnvironmentBaseUrlProvider
{
    /// <summary>
    /// Both the mapping and the throw happen per call, and nothing is cached. An enum member added
    /// later without a case here throws NotSupportedException when it is resolved.
    /// </summary>
    public string BaseUrlForEnvironment(Networking.Environment env)
    {
        // The switch arms are checked in order, but each one matches exactly one enum value, so
        // their order does not matter. Only the discard arm catches anything else, including
        // integer values cast to the enum that have no name.
        return env switch
        {
            Networking.Environment.Production => "https://mobile.retail.example/lk",
            Networking.Environment.DevOps    => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Test      => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Dev       => "https://epromo.dostavka.retail.example/lk",
            Networking.Environment.Stage_1   => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_2   => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_3   => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_4   => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_5   => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_6   => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_7   => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_8   => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_9   => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_10  => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_11  => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_12  => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_13  => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_14  => "https://test-mobile.dostavka.retail.example/lk",
            Networking.Environment.Stage_15  => "https://test-mobile.dostavka.retail.example/lk",
            _                              => throw new NotSupportedException()
        };
    }
}

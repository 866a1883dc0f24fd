/*
 * Maps each environment value to the payment processing API base URL. Production has its own host,
 * and every other listed value, Dev included, uses one shared test host with explicit port 443.
 * Unlisted values throw NotSupportedException.
 */
using System;
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Processing
{
    public class ProcessingBaseUrlProvider : IEnvironmentBaseUrlProvider
    {
        public string BaseUrlForEnvironment(Networking.Environment env)
        {
            // Each arm matches one named enum value, so only the discard arm handles values
            // outside this list. An environment added later must get its own arm here or it throws
            // on use.
            return env switch
            {
                Networking.Environment.Production => "https://pay.retail.example:443/api",
                Networking.Environment.DevOps    => "https://pay.test.retail.example:443/api",
                Networking.Environment.Test       => "https://pay.test.retail.example:443/api",
                Networking.Environment.Dev        => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_1   => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_2   => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_3   => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_4   => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_5   => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_6   => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_7   => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_8   => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_9   => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_10  => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_11  => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_12  => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_13  => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_14  => "https://pay.test.retail.example:443/api",
                Networking.Environment.Stage_15  => "https://pay.test.retail.example:443/api",
                _                              => throw new NotSupportedException()
            };
        }
    }
}

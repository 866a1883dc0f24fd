/*
 * Resolves the base address of the cashback API for a given environment.
 * CashbackDependencyRegistry resolves this provider and passes it to EnvironmentHttpClient.
 */
using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Cashback
{
    public class CashbackBaseUrlProvider : IEnvironmentBaseUrlProvider
    {
        /// <summary>
        /// Production gets its own host. Dev, DevOps, Test and Stage_1 through Stage_15 all share
        /// one test host on the same port. Any other Environment value falls to the discard arm and
        /// throws NotSupportedException, so a new environment needs an arm here before the cashback
        /// client can be used in it.
        /// </summary>
        public string BaseUrlForEnvironment(Environment env)
        {
            return env switch
            {
                Environment.Production => "https://pay.shop.example:8443",
                Environment.DevOps => "https://pay.test.shop.example:8443",
                Environment.Dev => "https://pay.test.shop.example:8443",
                Environment.Test => "https://pay.test.shop.example:8443",
                Environment.Stage_1 => "https://pay.test.shop.example:8443",
                Environment.Stage_2 => "https://pay.test.shop.example:8443",
                Environment.Stage_3 => "https://pay.test.shop.example:8443",
                Environment.Stage_4 => "https://pay.test.shop.example:8443",
                Environment.Stage_5 => "https://pay.test.shop.example:8443",
                Environment.Stage_6 => "https://pay.test.shop.example:8443",
                Environment.Stage_7 => "https://pay.test.shop.example:8443",
                Environment.Stage_8 => "https://pay.test.shop.example:8443", 
                Environment.Stage_9 => "https://pay.test.shop.example:8443",
                Environment.Stage_10 => "https://pay.test.shop.example:8443",
                Environment.Stage_11 => "https://pay.test.shop.example:8443",
                Environment.Stage_12 => "https://pay.test.shop.example:8443",
                Environment.Stage_13 => "https://pay.test.shop.example:8443",
                Environment.Stage_14 => "https://pay.test.shop.example:8443",
                Environment.Stage_15 => "https://pay.test.shop.example:8443",
                _ => throw new System.NotSupportedException()
            };
        }
    }

}

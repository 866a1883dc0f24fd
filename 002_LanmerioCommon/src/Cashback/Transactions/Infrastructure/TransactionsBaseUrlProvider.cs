/*
 * Picks the base address of the transactions service for the selected environment. Production and
 * Dev each have their own host, and the test and stage environments share one test host.
 */
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Cashback.Transactions.Infrastructure;

using System;
using Environment = Lanmerio.Common.Networking.Environment;

public class TransactionsBaseUrlProvider : IEnvironmentBaseUrlProvider
{
    /// <summary>
    /// Each enum value listed here needs its own arm. Any other value throws NotSupportedException,
    /// so adding a new environment without adding it here fails when the HTTP client is first
    /// built.
    /// </summary>
    public string BaseUrlForEnvironment(Environment env)
    {
        return env switch
        {
            Environment.Production => "https://mobile.retail.example/ts",
            Environment.DevOps => "https://test-mobile.retail.example/ts",
            Environment.Test => "https://test-mobile.retail.example/ts",
            Environment.Dev => "https://epromo.retail.example/ts",
            Environment.Stage_1 => "https://test-mobile.retail.example/ts",
            Environment.Stage_2 => "https://test-mobile.retail.example/ts",
            Environment.Stage_3 => "https://test-mobile.retail.example/ts",
            Environment.Stage_4 => "https://test-mobile.retail.example/ts",
            Environment.Stage_5 => "https://test-mobile.retail.example/ts",
            Environment.Stage_6 => "https://test-mobile.retail.example/ts",
            Environment.Stage_7 => "https://test-mobile.retail.example/ts",
            Environment.Stage_8 => "https://test-mobile.retail.example/ts",
            Environment.Stage_9 => "https://test-mobile.retail.example/ts",
            Environment.Stage_10 => "https://test-mobile.retail.example/ts",
            Environment.Stage_11 => "https://test-mobile.retail.example/ts",
            Environment.Stage_12 => "https://test-mobile.retail.example/ts",
            Environment.Stage_13 => "https://test-mobile.retail.example/ts",
            Environment.Stage_14 => "https://test-mobile.retail.example/ts",
            Environment.Stage_15 => "https://test-mobile.retail.example/ts",
            _ => throw new NotSupportedException()
        };
    }
}

/*
 * Picks the base address of the gift-card service for a networking environment through
 * IEnvironmentBaseUrlProvider. Production and Dev each get their own host. DevOps, Test and every
 * numbered stage share one test host.
 */
using System;
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Profile.GiftCards.Infrastructure
{
    public class GiftCardsBaseUrlProvider : IEnvironmentBaseUrlProvider
    {
        public string BaseUrlForEnvironment(Networking.Environment env)
        {
            // Every supported environment is listed explicitly, one arm each. For example, Stage_7
            // and Test both return the shared test host, while Dev returns its own separate host.
            // Any other value falls to the discard arm and throws NotSupportedException, so no
            // default address is ever returned. This covers an enum member not listed here or a
            // cast integer outside the named members.
            return env switch
            {
                Networking.Environment.Production => "https://mobile.shop.example",
                Networking.Environment.DevOps => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Test => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Dev => "https://epromo.delivery.shop.example",
                Networking.Environment.Stage_1 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_2 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_3 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_4 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_5 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_6 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_7 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_8 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_9 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_10 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_11 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_12 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_13 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_14 => "https://test-mobile.delivery.shop.example",
                Networking.Environment.Stage_15 => "https://test-mobile.delivery.shop.example",
                _ => throw new NotSupportedException()
            };
        }
    }
}

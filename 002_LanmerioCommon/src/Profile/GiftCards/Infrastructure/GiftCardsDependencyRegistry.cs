/*
 * Registers the gift-card services in DryIoc as singletons: a Refit client for IGiftCardsApi,
 * built over an EnvironmentHttpClient from the base-URL provider, the environment manager and the
 * message handler, plus the provider itself and GiftCardsService.
 */
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Profile.GiftCards.Infrastructure;

/// <summary>
/// Регистрация сервиса подарочных карт
/// </summary>
public static class GiftCardsDependencyRegistry
{
    /// <summary>
    /// Регистрация сервиса подарочных карт
    /// </summary>
    /// <param name="registrator">Регистратор</param>
    public static void Register(IRegistrator registrator)
    {
        // The delegate runs on the first resolve, so the provider registered below is already
        // available by then.
        registrator.RegisterDelegate(
            resolverContext => RestService.For<IGiftCardsApi>(
                new EnvironmentHttpClient(
                    resolverContext.Resolve<GiftCardsBaseUrlProvider>(),
                    resolverContext.Resolve<IEnvironmentManager>(),
                    resolverContext.Resolve<CoreHttpMessageHandler>()),
                resolverContext.Resolve<RefitSettings>()),
            Reuse.Singleton);

        registrator.Register<GiftCardsBaseUrlProvider>(Reuse.Singleton);
        registrator.Register<GiftCardsService>(Reuse.Singleton);
    }
}

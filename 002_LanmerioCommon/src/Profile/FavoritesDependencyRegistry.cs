/*
 * Registers the favorites feature with a DryIoc container: a singleton Refit client for
 * IFavoritesApi, singleton FavoritesService and Favorites, and FavoritesButtonViewModel.
 */
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Profile;

internal static class FavoritesDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        // A delegate builds the client so the base URL provider, environment manager and message
        // handler are resolved from the container first.
        registrator.RegisterDelegate(
            resolverContext => RestService.For<IFavoritesApi>(
                new EnvironmentHttpClient(
                    resolverContext.Resolve<EcomBaseUrlProvider>(),
                    resolverContext.Resolve<IEnvironmentManager>(),
                    resolverContext.Resolve<CoreHttpMessageHandler>()
                ),
                resolverContext.Resolve<RefitSettings>()
            ),
            Reuse.Singleton
        );
        registrator.Register<FavoritesService>(Reuse.Singleton);
        registrator.Register<Favorites>(Reuse.Singleton);
        // With no reuse given, each resolve yields a separate view model sharing the one Favorites
        // instance.
        registrator.Register<FavoritesButtonViewModel>();
    }
}

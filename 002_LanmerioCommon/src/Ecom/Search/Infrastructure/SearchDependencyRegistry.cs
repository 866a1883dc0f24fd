/*
 * Wires the search feature into the DryIoc container: a Refit ISearchAPI client built through a
 * delegate, plus the search repositories, manager and service as singletons. The history item view
 * model and autohints service are registered with no reuse argument, so the container's default
 * reuse applies to them.
 */
using DryIoc;
using Lanmerio.Common.Networking;
using Refit;

namespace Lanmerio.Common.Ecom.Search.Infrastructure;

public static class SearchDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        // The delegate resolves the base URL provider, environment manager, message handler and
        // Refit settings when the client is built, and Reuse.Singleton keeps that client for later
        // resolves.
        registrator.RegisterDelegate<ISearchAPI>(resolverContext =>
            RestService.For<ISearchAPI>
            (
                new EnvironmentHttpClient
                (
                    resolverContext.Resolve<EcomBaseUrlProvider>(),
                    resolverContext.Resolve<IEnvironmentManager>(),
                    resolverContext.Resolve<CoreHttpMessageHandler>()
                ),
                resolverContext.Resolve<RefitSettings>()
            ),
            Reuse.Singleton
        );

        registrator.Register<SearchQueryHistoryRepository>(Reuse.Singleton);
        registrator.Register<SearchProductsManager>(Reuse.Singleton);
        registrator.Register<SearchProductsRepository>(Reuse.Singleton);
        registrator.Register<SearchProductsService>(Reuse.Singleton);
        registrator.Register<SearchFormHistoryItemViewModel>();
        registrator.Register<SearchAutohintsService>();
    }
}

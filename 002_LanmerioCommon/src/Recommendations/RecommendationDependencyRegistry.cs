/*
 * Registers the recommendation view models, the request interceptor, three Refit API clients and
 * the services built on them in the DryIoc container. Each API client is made by a delegate that
 * wraps its own URL provider, the resolved IEnvironmentManager and the shared interceptor in an
 * EnvironmentHttpClient. It then passes that client and the container's RefitSettings to
 * RestService.For. APIs and services are singletons. The view models and the interceptor are
 * registered without a reuse argument, so they get the container's default reuse.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Recommendations.API;
using Lanmerio.Common.Recommendations.API.DTO;
using Lanmerio.Common.Recommendations.ViewModels;
using DryIoc;
using Newtonsoft.Json;
using Refit;

namespace Lanmerio.Common.Recommendations;

internal static class RecommendationDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        registrator.Register<RecomProductItemViewModel>();
        registrator.Register<RecommendationsViewModel>();
        registrator.Register<RocketRetailRequestInterceptor>();

        // With Reuse.Singleton the delegate runs on first resolve only, so the HTTP client and its
        // URL provider are created once and reused afterwards; IEnvironmentManager and
        // RefitSettings must already be resolvable at that point.
        registrator.RegisterDelegate<ITrackingApi>(resolverContext =>
        {
            return RestService.For<ITrackingApi>(
                new EnvironmentHttpClient(
                    new TrackingUrlProvider(),
                    resolverContext.Resolve<IEnvironmentManager>(),
                    resolverContext.Resolve<RocketRetailRequestInterceptor>()),
                resolverContext.Resolve<RefitSettings>());
        }, Reuse.Singleton);

        registrator.RegisterDelegate<IProductPostApi>(resolverContext =>
        {
            return RestService.For<IProductPostApi>(
                new EnvironmentHttpClient(
                    new ProductPostUrlProvider(),
                    resolverContext.Resolve<IEnvironmentManager>(),
                    resolverContext.Resolve<RocketRetailRequestInterceptor>()),
                resolverContext.Resolve<RefitSettings>());
        }, Reuse.Singleton);

        registrator.RegisterDelegate<IRecommendationApi>(resolverContext =>
        {
            return RestService.For<IRecommendationApi>(
                new EnvironmentHttpClient(
                    new RecommendationsUrlProvider(),
                    resolverContext.Resolve<IEnvironmentManager>(),
                    resolverContext.Resolve<RocketRetailRequestInterceptor>()),
                resolverContext.Resolve<RefitSettings>());
        }, Reuse.Singleton);

        // These services depend on the API clients registered above and are resolved lazily, so
        // registration order within this method does not matter.
        registrator.Register<IRecommendationApiService, RecommendationApiService>(Reuse.Singleton);
        registrator.Register<IProductPostApiService, ProductPostApiService>(Reuse.Singleton);
        registrator.Register<ITrackingApiService, TrackingApiService>(Reuse.Singleton);
        registrator.Register<IRecommendationService, RecommendationService>(Reuse.Singleton);
        registrator.Register<IProductPostService, ProductPostService>(Reuse.Singleton);
        registrator.Register<ITrackingService, TrackingService>(Reuse.Singleton);
        registrator.Register<IRecommendationsManager, RecommendationsManager>(Reuse.Singleton);
        // The observer is registered both under the application-state interface and under its own
        // type, so it can be resolved by either.
        registrator.Register<IApplicationStateObserver, RecommendationsApplicationObserver>(Reuse.Singleton);
        registrator.Register<RecommendationsApplicationObserver>(Reuse.Singleton);
    }
}

/*
 * Registers the store and region services with DryIoc. The two Refit API clients are built by
 * delegates that run when first resolved. Each delegate wraps the core HTTP handler in a Token
 * auth-scheme handler inside an EnvironmentHttpClient, with the admin tool base URL provider and
 * the environment manager. Services and repositories are singletons.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Profile.Stores.Repositories;
using Lanmerio.Common.Profile.Stores.Services;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Profile.Stores.Infrastructure;

internal static class StoresDependencyRegistry
{
	public static void Register(IRegistrator registrator)
	{

		// Singleton reuse means one API client and HTTP client per container. The factory resolves
		// its dependencies at that moment, so they only need to be registered before the first
		// resolve.
		registrator.RegisterDelegate<IFullStoreApi>(resolverContext =>
		{
			var baseAddress = resolverContext.Resolve<AdminToolBaseUrlProvider>();
			var environment = resolverContext.Resolve<IEnvironmentManager>();
			var authHandler = new HttpMessageAuthSchemaHandler("Token", resolverContext.Resolve<CoreHttpMessageHandler>());
			var httpClient = new EnvironmentHttpClient(baseAddress, environment, authHandler);
			var refitSettings = resolverContext.Resolve<RefitSettings>();

			return RestService.For<IFullStoreApi>(
				httpClient,
				refitSettings);
		}, Reuse.Singleton);

		registrator.Register<IFullStoreService, FullStoreService>(Reuse.Singleton);
		registrator.Register<IStoreServiceRepository, StoreServiceRepository>(Reuse.Singleton);
		registrator.Register<IStoreRepository, StoreRepository>(Reuse.Singleton);
		registrator.Register<IFullStoreFilterService, FullStoreFilterService>(Reuse.Singleton);
		registrator.Register<ISelfScanStoresRepository, SelfScanStoresRepository>(Reuse.Singleton);

		registrator.RegisterDelegate<IRegionApi>(resolverContext =>
		{
			var baseAddress = resolverContext.Resolve<AdminToolBaseUrlProvider>();
			var environment = resolverContext.Resolve<IEnvironmentManager>();
			var authHandler = new HttpMessageAuthSchemaHandler("Token", resolverContext.Resolve<CoreHttpMessageHandler>());
			var httpClient = new EnvironmentHttpClient(baseAddress, environment, authHandler);
			var refitSettings = resolverContext.Resolve<RefitSettings>();

			return RestService.For<IRegionApi>(
				httpClient,
				refitSettings);
		}, Reuse.Singleton);

		registrator.Register<IRegionService, RegionService>(Reuse.Singleton);
		registrator.Register<IRegionRepository, RegionRepository>(Reuse.Singleton);
		// No reuse argument is given, so this view model follows the container's default reuse
		// instead of being shared as a singleton.
		registrator.Register<StoreDetailsServicesItemViewModel>();
	}
}

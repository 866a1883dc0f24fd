/*
 * Registers the ecom services, API clients and view models in a DryIoc container. Each Refit API
 * interface gets its own EnvironmentHttpClient, built from the ecom base URL provider, the
 * environment manager and the shared CoreHttpMessageHandler, and is kept as a singleton. Most
 * services are singletons. The URL providers, the image link provider and the item view models use
 * DryIoc's default transient reuse, so each resolve makes a new instance.
 */
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Ecom;

public static class EcomDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        // The delegate runs on the first resolve of IEcomApi, and Reuse.Singleton keeps that
        // client for later resolves. The store, cars and address APIs below repeat this pattern,
        // each with its own HttpClient instance.
        registrator.RegisterDelegate(resolverContext =>
        {
            var api = new EnvironmentHttpClient(resolverContext.Resolve<EcomBaseUrlProvider>(),
                resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>());

            // RefitSettings comes from the container, so resolving this client fails unless a
            // RefitSettings registration exists.
            return RestService.For<IEcomApi>(api, resolverContext.Resolve<RefitSettings>());
        }, Reuse.Singleton);

        registrator.RegisterDelegate(resolverContext =>
        {
            var api = new EnvironmentHttpClient(resolverContext.Resolve<EcomBaseUrlProvider>(),
                resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>());

            return RestService.For<IStoreApi>(api, resolverContext.Resolve<RefitSettings>());
        }, Reuse.Singleton);

        registrator.RegisterDelegate(resolverContext =>
        {
            var api = new EnvironmentHttpClient(resolverContext.Resolve<EcomBaseUrlProvider>(),
                resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>());

            return RestService.For<ICarsApi>(api, resolverContext.Resolve<RefitSettings>());
        }, Reuse.Singleton);

        registrator.RegisterDelegate(resolverContext =>
        {
            var api = new EnvironmentHttpClient(resolverContext.Resolve<EcomBaseUrlProvider>(),
                resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>());

            return RestService.For<IAddressApi>(api, resolverContext.Resolve<RefitSettings>());
        }, Reuse.Singleton);

        registrator.Register<ICategoryRepository, CategoryRepository>(Reuse.Singleton);
        // This has no reuse, so every API client and EcomImageLinkProvider resolve builds a fresh
        // provider.
        registrator.Register<EcomBaseUrlProvider>();
        registrator.Register<CheckoutPaymentSuccessUrlProvider>();
        registrator.Register<CheckoutPaymentFailureUrlProvider>();
        registrator.Register<IEcomContext, EcomContext>(Reuse.Singleton);
        registrator.Register<IUserAddressService, UserAddressService>(Reuse.Singleton);
        registrator.Register<IStoreService, StoreService>(Reuse.Singleton);
        registrator.Register<StoreRepository>(Reuse.Singleton);
        registrator.Register<Drive.ICarsRepository, Drive.CarsRepository>(Reuse.Singleton);
        registrator.Register<Drive.ICarsService, Drive.CarsService>(Reuse.Singleton);
        registrator.Register<IEcomSettings, EcomSettings>(Reuse.Singleton);
        registrator.Register<CheckProductUseCase>(Reuse.Singleton);
        // Transient, so every consumer gets its own instance, which reads the current environment
        // on every BuildLink call.
        registrator.Register<IEcomImageLinkProvider, EcomImageLinkProvider>();
        registrator.Register<HighlightCategoriesUseCase>(Reuse.Singleton);

        // These are transient so each list row or cart row gets its own view model instance.
        registrator.Register<Ecom.ProducModels.ViewModels.ProductItemViewModel>();
        registrator.Register<Cart.ViewModels.CartItemViewModel>();
        registrator.Register<Cart.ViewModels.CartItemUnavailableViewModel>();
        // Registers a factory Func so callers can build replacement view models from runtime
        // arguments, an offer and its recommendations, while the container supplies the image
        // link.
        registrator.RegisterDelegate<Func<Cart.ProductOffer,
            IReadOnlyList<Ecom.ProducModels.ViewModels.ProductItemViewModel>,
            Cart.ViewModels.ProductReplacementItemViewModel>>(r => (offer, recoms) =>
        {
            // The provider is resolved on every invocation of the factory, and the link is built
            // from the offer's ImageId each time.
            var imageLinkProvider = r.Resolve<IEcomImageLinkProvider>();
            var img = imageLinkProvider.BuildLink(offer.ImageId);
            return new Cart.ViewModels.ProductReplacementItemViewModel(offer, recoms, img);
        });

        // As a singleton, the address context is one shared instance for every consumer that
        // resolves it.
        registrator.Register<AddressStoreSelection.IAddressContext, AddressStoreSelection.AddressContext>(
            Reuse.Singleton);
        registrator.Register<AddressChanger>(Reuse.Singleton);
        registrator.Register<AddressStoreSelection.AvailableDeliveryStoresFinder>(Reuse.Singleton);
        registrator.Register<ICategoryManager,CategoryManager>(Reuse.Singleton);
    }
}

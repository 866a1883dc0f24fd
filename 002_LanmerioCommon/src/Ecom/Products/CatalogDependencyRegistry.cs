/*
 * Registers the product catalog services in the DryIoc container. A Refit client for IProductsApi
 * is built over an EnvironmentHttpClient from the resolved base-URL provider, environment manager
 * and message handler, and the API, repository and manager are registered as singletons.
 */
using System.Net.Http;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Products.Modifications;
using Lanmerio.Common.Networking;
using Akavache;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Ecom.Products;

public class CatalogDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        registrator.RegisterDelegate(resolverContext =>
        {
            var client = new EnvironmentHttpClient(resolverContext.Resolve<EcomBaseUrlProvider>(),
                resolverContext.Resolve<IEnvironmentManager>(),
                resolverContext.Resolve<CoreHttpMessageHandler>());

            return RestService.For<IProductsApi>(client, resolverContext.Resolve<RefitSettings>());
        }, Reuse.Singleton);

        registrator.Register<IProductsRepository, ProductsRepository>(
            Reuse.Singleton
        );

        // No reuse is given, so the container's default reuse applies to this view model.
        registrator.Register<ProductModificationItemViewModel>();

        registrator.Register<IProductsManager, ProductsManager>(
            Reuse.Singleton);
    }
}

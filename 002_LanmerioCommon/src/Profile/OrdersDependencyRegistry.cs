/*
 * Registers the orders feature with the DryIoc container. It adds two Refit API clients built over
 * an environment-aware HTTP client, three singleton services, and the orders view models plus a
 * pickup checker. The view models and checker are registered without an explicit reuse.
 */
using Lanmerio.Common.Common.Location;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Profile.Orders;
using Lanmerio.Common.Profile.Orders.Services;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Profile
{
    internal static class OrdersDependencyRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            // The delegate builds the Refit client from the base URL provider, environment
            // manager, message handler and shared RefitSettings. With Reuse.Singleton it runs on
            // the first resolve only, so that one client and its HTTP client are kept for the life
            // of the container.
            registrator.RegisterDelegate(resolverContext => RestService.For<IOrdersApi>(new EnvironmentHttpClient(resolverContext.Resolve<EcomBaseUrlProvider>(),
                resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>()),
                resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);

            registrator.RegisterDelegate(resolverContext => RestService.For<IOrderCancellationReasonsApi>(new EnvironmentHttpClient(resolverContext.Resolve<EcomBaseUrlProvider>(),
                resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>()),
                resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);

            // Each singleton service gets one instance per container, shared by every view model
            // that depends on it.
            registrator.Register<IOrderCancellationReasonsService, OrderCancellationReasonsService>(Reuse.Singleton);
            registrator.Register<IOrdersService, OrdersService>(Reuse.Singleton);
            registrator.Register<ILocationService, LocationService>(Reuse.Singleton);

            // No reuse is passed, so these get the container's default reuse, which in DryIoc is
            // transient unless the container's rules change it.
            registrator.Register<OrderItemProductItemViewModel>();
            registrator.Register<OrderItemViewModel>();
            registrator.Register<HomeOrderItemViewModel>();
            registrator.Register<LastOrderViewModel>();
            registrator.Register<OrdersHomeViewModel>();
            registrator.Register<OrderDetailProductItemViewModel>();
            registrator.Register<PickupPointOrdersChecker>();
        }
    }
}

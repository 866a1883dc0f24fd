/*
 * Registers the cart services with a DryIoc registrator. Cart and CashbackLimitNotifier are
 * singletons, and the checkout API is a Refit client built once on first resolve. That client runs
 * over an EnvironmentHttpClient, which takes the base URL provider, the environment manager and
 * the core message handler from the container.
 */
using DryIoc;
using Lanmerio.Common.Common;
using Lanmerio.Common.Networking;
using System.Net.Http;
using Microsoft.Maui.Devices;
using Lanmerio.Common.Ecom.Cart.Managers;
using Refit;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.Cart
{
    public class CartDependencyRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            registrator.Register<Cart>(reuse: Reuse.Singleton);
            registrator.Register<CashbackLimitNotifier>(reuse: Reuse.Singleton);
            // No reuse argument is given here, so this mapping follows the container's default
            // reuse. It need not return the singleton registered just above.
            registrator.Register<IApplicationStateObserver, CashbackLimitNotifier>();
            registrator.Register<RemoteCartService>();
            registrator.Register<CheckoutService>();
            registrator.Register<ManualQtyHandler>();
            registrator.Register<PaymentUrlHelper>();
            // The Refit client is created inside the delegate, so IEnvironmentManager,
            // CoreHttpMessageHandler and RefitSettings must already be registered when
            // ICheckoutApi is first resolved.
            registrator.RegisterDelegate<ICheckoutApi>(resolverContext => RestService.For<ICheckoutApi>(
                new EnvironmentHttpClient(
                    new EcomBaseUrlProvider(),
                    resolverContext.Resolve<IEnvironmentManager>(),
                    resolverContext.Resolve<CoreHttpMessageHandler>()
                ),
                    resolverContext.Resolve<RefitSettings>()
                ),
                Reuse.Singleton
            );
        }
    }
}

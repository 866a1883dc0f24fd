/*
 * Registers the cashback API client, its base URL provider and the cashback service, manager and
 * cache service in the DryIoc container.
 */
using Lanmerio.Common.Cashback.Cache;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Cashback
{
    public static class CashbackDependencyRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            // Refit builds the ICashbackApi implementation over an EnvironmentHttpClient. That
            // client takes its base address from CashbackBaseUrlProvider for the current
            // environment. The client is built once, when first resolved, and reused as a
            // singleton.
            registrator.RegisterDelegate(resolverContext => RestService.For<ICashbackApi>(
                    new EnvironmentHttpClient(
                        baseUrlProvider:  resolverContext.Resolve<CashbackBaseUrlProvider>(),
                        environmentManager: resolverContext.Resolve<IEnvironmentManager>(),
                        innerHandler: resolverContext.Resolve<CoreHttpMessageHandler>()),
                    resolverContext.Resolve<RefitSettings>()), reuse: Reuse.Singleton);

            // Registered without a reuse argument. The delegate above resolves it only when the
            // API client is first created, so its place after that delegate does not matter.
            registrator.Register<CashbackBaseUrlProvider>();
            
            registrator.Register<ICahsbackService, CashbackService>(reuse: Reuse.Singleton);
            registrator.Register<ICashbackManager, CashbackManager>(reuse: Reuse.Singleton);
            registrator.Register<ICashbackCacheService, CashbackCacheService>(reuse: Reuse.Singleton);
        }
    }
}

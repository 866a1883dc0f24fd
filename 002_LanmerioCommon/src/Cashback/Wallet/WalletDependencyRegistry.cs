/*
 * Registers the wallet pass API client, the wallet service and the wallet manager as singletons in
 * the DryIoc container.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Cashback.Wallet
{
    public static class WalletDependencyRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            // Unlike the cashback client, this client takes its base address from
            // AdminToolBaseUrlProvider. Wallet pass requests therefore go to that provider's host
            // for the current environment.
            registrator.RegisterDelegate(resolverContext => RestService.For<IWalletApi>(
                    new EnvironmentHttpClient(
                        baseUrlProvider: resolverContext.Resolve<AdminToolBaseUrlProvider>(),
                        environmentManager: resolverContext.Resolve<IEnvironmentManager>(),
                        innerHandler: resolverContext.Resolve<CoreHttpMessageHandler>()),
                    resolverContext.Resolve<RefitSettings>()), reuse: Reuse.Singleton);

            registrator.Register<IWalletService, WalletService>(reuse: Reuse.Singleton);
            
            registrator.Register<IWalletManager, WalletManager>(reuse: Reuse.Singleton);
        }
    }
}

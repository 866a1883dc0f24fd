/*
 * Registers the wait-list types in DryIoc. The API client is a Refit proxy over an
 * EnvironmentHttpClient built from container-resolved parts. It, the service, the shared product
 * store and the resume observer are singletons.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Networking;
using Lanmerio.Common.Profile.WaitList.Api;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Profile.WaitList;

internal static class WaitListDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        registrator.RegisterDelegate<IWaitListApi>(
            resolverContext => RestService.For<IWaitListApi>(new EnvironmentHttpClient(resolverContext.Resolve<EcomBaseUrlProvider>(), resolverContext.Resolve<IEnvironmentManager>(),
                resolverContext.Resolve<CoreHttpMessageHandler>()), resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);
        
        registrator.Register<WaitListService>(Reuse.Singleton);
        registrator.Register<WaitListProducts>(Reuse.Singleton);
        registrator.Register<IApplicationStateObserver, WaitListApplicationStateObserver>(Reuse.Singleton);
        // No reuse is given, so DryIoc's default transient reuse applies and each resolve yields a
        // new button view model.
        registrator.Register<SubscribeProductButtonViewModel>();
    }
}

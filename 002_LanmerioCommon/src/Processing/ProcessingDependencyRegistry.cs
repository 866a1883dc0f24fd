/*
 * Registers the processing services in DryIoc as singletons: the user-cards Refit client, its base
 * URL provider and UserCardsService.
 */
using Lanmerio.Common.Networking;
using Lanmerio.Common.Profile.UserCards;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Processing;

public static class ProcessingDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        // The delegate runs on first resolve, so the provider registered on the next line is
        // already available then.
        registrator.RegisterDelegate<IUserCardsApi>(resolverContext => RestService.For<IUserCardsApi>(
            new EnvironmentHttpClient(resolverContext.Resolve<ProcessingBaseUrlProvider>(), resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>()),
            resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);
        registrator.Register<ProcessingBaseUrlProvider>(Reuse.Singleton);
        registrator.Register<IUserCardsService, UserCardsService>(Reuse.Singleton);
    }
}

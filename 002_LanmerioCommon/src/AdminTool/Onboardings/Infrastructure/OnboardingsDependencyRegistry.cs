/*
 * Registers the onboarding stack in the DryIoc container as singletons: a Refit client for
 * IOnboardingsAPI plus the service, repository and manager classes.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.AdminTool.Onboardings.DTO;
using Lanmerio.Common.Networking;
using DryIoc;
using Newtonsoft.Json;
using Refit;

namespace Lanmerio.Common.AdminTool.Onboardings.Infrastructure;

public static class OnboardingsDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        // The Refit client sends its requests through an EnvironmentHttpClient that uses the admin
        // tool base URL. A handler applies the "Token" auth scheme over the core message handler.
        // As a singleton, the client is built once and then shared.
        registrator.RegisterDelegate(resolverContext => RestService.For<IOnboardingsAPI>(
            new EnvironmentHttpClient(resolverContext.Resolve<AdminToolBaseUrlProvider>(), resolverContext.Resolve<IEnvironmentManager>(), new HttpMessageAuthSchemaHandler("Token", resolverContext.Resolve<CoreHttpMessageHandler>())),
                resolverContext.Resolve<RefitSettings>()),
            Reuse.Singleton);

        registrator.Register<OnboardingsService>(Reuse.Singleton);
        registrator.Register<OnboardingsRepository>(Reuse.Singleton);
        registrator.Register<OnboardingsManager>(Reuse.Singleton);
    }
}

/*
 * Registers the dynamic feedback pieces in the DryIoc container: a singleton Refit client for
 * IDynamicFeedbackApi, built by a delegate, plus the base URL provider and DynamicFeedbackService.
 * The delegate only runs when the API is resolved, so the provider registered after it is already
 * in place by then.
 */
using Lanmerio.Common.DynamicFeedback.Services;
using Lanmerio.Common.Networking;
using DryIoc;
using Newtonsoft.Json;
using Refit;

namespace Lanmerio.Common.DynamicFeedback;

internal static class DynamicFeedbackDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        registrator.RegisterDelegate(resolverContext =>
                                     {
                                         var baseUrlProvider = resolverContext.Resolve<DymanicFeedbackBaseUrlProvider>();
                                         var envManager      = resolverContext.Resolve<IEnvironmentManager>();
                                         // Wraps the shared core handler so that outgoing requests
                                         // carry the "Token" authorization scheme.
                                         var httpHandler     = new HttpMessageAuthSchemaHandler("Token",
                                                                                                resolverContext
                                                                                                   .Resolve<
                                                                                                       CoreHttpMessageHandler
                                                                                                   >());
                                         // The client gets its base address from the provider,
                                         // according to the environment the manager reports.
                                         var client  = new EnvironmentHttpClient(baseUrlProvider,
                                                                                 envManager,
                                                                                 httpHandler);

                                         var settings = resolverContext.Resolve<RefitSettings>();

                                         // Refit generates the IDynamicFeedbackApi implementation
                                         // over this client, using the container's shared
                                         // RefitSettings. Reuse.Singleton makes every consumer
                                         // share this one instance.
                                         return RestService.For<IDynamicFeedbackApi>(client, settings);
                                     },
                                     Reuse.Singleton);
        registrator.Register<DymanicFeedbackBaseUrlProvider>();
        registrator.Register<DynamicFeedbackService>();
    }
}

/*
 * Registers the admin tool HTTP clients and the services that use them, all as singletons, so each
 * client is built once, on first resolve. Settings and promotions go through an auth-scheme
 * handler. The auth client uses the plain core handler. The stamps client has a base URL provider
 * of its own.
 */
using Lanmerio.Common.AdminTool.Tags;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.AdminTool
{
    /// <summary>
    /// Registers the admin tool clients (settings, device key, promotions, stamps) and the services
    /// built on them; the base URL provider is shared with the other admin tool registries.
    /// </summary>
    public static class AdminToolDependencyRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            // Registered once here and resolved by the three admin tool clients below.
            registrator.Register<AdminToolBaseUrlProvider>(Reuse.Singleton);

            // The settings and promotions clients wrap the core handler in
            // HttpMessageAuthSchemaHandler with the "Token" scheme.
            registrator.RegisterDelegate(resolverContext => RestService.For<IAdminToolApi>(
                    new EnvironmentHttpClient(resolverContext.Resolve<AdminToolBaseUrlProvider>(), resolverContext.Resolve<IEnvironmentManager>(), new HttpMessageAuthSchemaHandler("Token", resolverContext.Resolve<CoreHttpMessageHandler>())),
                    resolverContext.Resolve<RefitSettings>()),
                Reuse.Singleton);

            registrator.RegisterDelegate(resolverContext => RestService.For<IPromotionsApi>(
                    new EnvironmentHttpClient(resolverContext.Resolve<AdminToolBaseUrlProvider>(), resolverContext.Resolve<IEnvironmentManager>(), new HttpMessageAuthSchemaHandler("Token", resolverContext.Resolve<CoreHttpMessageHandler>())),
                    resolverContext.Resolve<RefitSettings>()),
                Reuse.Singleton);

            // The auth client gets only the core handler, with no auth-scheme wrapper.
            registrator.RegisterDelegate(resolverContext => RestService.For<IAuthApi>(
                    new EnvironmentHttpClient(resolverContext.Resolve<AdminToolBaseUrlProvider>(), resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>()),
                    resolverContext.Resolve<RefitSettings>()),
                Reuse.Singleton);

            // The stamps client gets a StampsApiBaseUrlProvider created here instead of resolved,
            // so it does not use the admin tool base URL provider.
            registrator.RegisterDelegate(resolverContext => RestService.For<IStampsApi>(
                    new EnvironmentHttpClient(new StampsApiBaseUrlProvider(), resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>()),
                    resolverContext.Resolve<RefitSettings>()),
                Reuse.Singleton);

            // These services take the clients above from the container; AdminToolService needs
            // both the admin tool and stamps clients.
            registrator.Register<IAdminToolAuthorizer, AdminToolAuthorizer>(Reuse.Singleton);
            registrator.Register<IAdminToolService, AdminToolService>(Reuse.Singleton);
            registrator.Register<IPromotionRepository, PromotionRepository>(Reuse.Singleton);
            registrator.Register<IAdminContext, AdminContext>(Reuse.Singleton);
            registrator.Register<ITagsReplacer, TagsReplacer>(Reuse.Singleton);
        }
    }
}

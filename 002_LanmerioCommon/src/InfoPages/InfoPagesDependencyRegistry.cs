/*
 * Registers the info-pages services in the DryIoc container. It builds a Refit client for
 * IInfoPagesApi on top of an environment-aware HTTP client whose requests go through a "Token"
 * auth handler. It also registers the memory cache and the repository. All three registrations are
 * singletons.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.InfoPages
{
    static class InfoPagesDependencyRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            // The handler chain wraps the resolved CoreHttpMessageHandler in a "Token" auth-schema
            // handler. EnvironmentHttpClient then takes its base address inputs from
            // AdminToolBaseUrlProvider and IEnvironmentManager. Because of Reuse.Singleton, the
            // chain is built on the first resolve and reused afterwards.
            registrator.RegisterDelegate(resolver =>
            {
                var innerInfoPagesHttpMessageHandler =
                    new HttpMessageAuthSchemaHandler("Token",
                        resolver.Resolve<CoreHttpMessageHandler>());

                var innerInfoPagesHttpClient =
                    new EnvironmentHttpClient(
                        resolver.Resolve<AdminToolBaseUrlProvider>(),
                        resolver.Resolve<IEnvironmentManager>(),
                        innerInfoPagesHttpMessageHandler);

                return RestService.For<IInfoPagesApi>(
                    innerInfoPagesHttpClient,
                    resolver.Resolve<RefitSettings>());
            }, Reuse.Singleton);

            // MemoryCache is registered as the IMemoryCache singleton for the whole container, so
            // every consumer that resolves IMemoryCache shares this one instance.
            registrator.Register<IMemoryCache, MemoryCache>(Reuse.Singleton);
            registrator.Register<IInfoPagesRepository, InfoPagesRepository>(Reuse.Singleton);
        }
    }
}

/*
 * Registers the tooltip pieces in a DryIoc container, each as a singleton: a Refit client for
 * ITooltipsApi, plus implementations of the tooltips service, repository and manager.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Tooltips;

public static class TooltipsDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        // The factory runs on first resolution, so AdminToolBaseUrlProvider, IEnvironmentManager,
        // CoreHttpMessageHandler and RefitSettings must be resolvable by then; because of
        // Reuse.Singleton, that one client is then shared.
        registrator.RegisterDelegate(
            resolverContext =>
                RestService.For<ITooltipsApi>(
                    new EnvironmentHttpClient(
                        resolverContext.Resolve<AdminToolBaseUrlProvider>(),
                        resolverContext.Resolve<IEnvironmentManager>(),
                        resolverContext.Resolve<CoreHttpMessageHandler>()),
                    resolverContext.Resolve<RefitSettings>()),
            Reuse.Singleton);

        registrator.Register<ITooltipsService, TooltipsService>(Reuse.Singleton);
        registrator.Register<ITooltipsRepository, TooltipsRepository>(Reuse.Singleton);
        registrator.Register<ITooltipsManager, TooltipsManager>(Reuse.Singleton);
    }
}

/*
 * Registers the analytics services and their HTTP clients with a DryIoc container. Most types are
 * singletons, and those registered with no reuse argument follow the container's default reuse.
 * The Metrica, Digenetica and Loymax Refit clients are built by delegates. Each delegate pairs a
 * base URL provider with the resolved IEnvironmentManager and CoreHttpMessageHandler and uses the
 * container's RefitSettings, so those three types must be registered before any client is
 * resolved.
 */
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.Analytics.Digenetica;
using Lanmerio.Common.Analytics.Firebase;
using Lanmerio.Common.Analytics.Loymax;
using Lanmerio.Common.Analytics.MindboxSdk;
using Lanmerio.Common.Analytics.RocketRetail;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Analytics;

internal static class AnalyticsDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        registrator.Register<IMetricaService, MetricaService>();
        registrator.Register<MetricaCsvRepository>(reuse: Reuse.Singleton);
        // RegisterMany exposes AppMetrica under more than one service type, and singleton reuse
        // makes them all share one instance.
        registrator.RegisterMany<AppMetrica>(reuse: Reuse.Singleton);
        
        registrator.RegisterDelegate(resolverContext =>
        {
            // The Metrica URL provider is created inline rather than resolved, whereas the Loymax
            // client below resolves its provider from the container.
            return RestService.For<IMetricaApi>(client: new EnvironmentHttpClient(new MetricaBaseUrlProvider(),
                resolverContext.Resolve<IEnvironmentManager>(),
                resolverContext.Resolve<CoreHttpMessageHandler>()), resolverContext.Resolve<RefitSettings>());
        }, reuse: Reuse.Singleton);
        
        registrator.Register<AppCenterAnalytics>(reuse: Reuse.Singleton);

        registrator.Register<IEcomTracker, EcomTracker>(reuse: Reuse.Singleton);

        registrator.Register<IRocketRetailAnalytics, RocketRetailAnalytics>(reuse: Reuse.Singleton);

        registrator.Register<IMindboxSdkAnalytics, MindboxSdkAnalytics>(reuse: Reuse.Singleton);

        registrator.Register<IDigeneticaAnalytics, DigeneticaAnalytics>(reuse: Reuse.Singleton);

        registrator.RegisterDelegate(resolverContext =>
        {
            return RestService.For<IDigeneticaApi>(client: new EnvironmentHttpClient(new DigeneticaBaseUrlProvider(),
                resolverContext.Resolve<IEnvironmentManager>(),
                resolverContext.Resolve<CoreHttpMessageHandler>()),
                resolverContext.Resolve<RefitSettings>());
        }, reuse: Reuse.Singleton);
        
        // Registered so the Loymax client delegate can resolve it; with no reuse given, it follows
        // the container default.
        registrator.Register<LoymaxBaseUrlProvider>();

        registrator.Register<LoymaxPushTokenService>(reuse: Reuse.Singleton);

        registrator.Register<LoymaxService>(reuse: Reuse.Singleton);

        registrator.RegisterDelegate(resolverContext =>
        {
            return RestService.For<ILoymaxApi>(client: new EnvironmentHttpClient(
                    resolverContext.Resolve<LoymaxBaseUrlProvider>(),
                    resolverContext.Resolve<IEnvironmentManager>(),
                    resolverContext.Resolve<CoreHttpMessageHandler>()),
                resolverContext.Resolve<RefitSettings>());
        }, reuse: Reuse.Singleton);
        
        // One LastPushTokenContainer instance is shared by everything that resolves it.
        registrator.Register<LastPushTokenContainer>(reuse: Reuse.Singleton);
    }
}

/*
 * Exposes the analytics services as static properties for code that cannot receive them through
 * constructors, resolving each one from the global DI resolver.
 */
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.Analytics.Digenetica;
using Lanmerio.Common.Analytics.Firebase;
using Lanmerio.Common.Analytics.MindboxSdk;
using Lanmerio.Common.Analytics.RocketRetail;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.DependencyInjection;
using DryIoc;

namespace Lanmerio.Common.Analytics;

public static class AppAnalytics
{
    /// <summary>
    /// Expression-bodied, so the SDK is resolved again on every read instead of once.
    /// </summary>
    public static IMetricaPlatformSdk YandexMetricaSdk => DI.ResolverBecauseConstructorInjectionIsNotPossible
        .Resolve<IMetricaPlatformSdk>();
    
    /// <summary>
    /// This property and the ones after it are resolved once, when the class is first used. The
    /// container must be fully set up before any AppAnalytics member is touched, and a failed
    /// resolve then surfaces as a type initialization error.
    /// </summary>
    public static IFirebaseAnalytics Firebase { get; }= DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IFirebaseAnalytics>();

    /// <summary>
    /// Resolved by the concrete AppCenterAnalytics type, which is registered without an interface.
    /// </summary>
    public static IAnalyticsService AppCenter { get; } = DI.ResolverBecauseConstructorInjectionIsNotPossible
        .Resolve<AppCenterAnalytics>();

    public static IMindboxSdkAnalytics MindboxSdk { get; } = DI.ResolverBecauseConstructorInjectionIsNotPossible
        .Resolve<IMindboxSdkAnalytics>();

    public static IRocketRetailAnalytics RocketRetail { get; } = DI.ResolverBecauseConstructorInjectionIsNotPossible
        .Resolve<IRocketRetailAnalytics>();

    public static IDigeneticaAnalytics Digenetica { get; } = DI.ResolverBecauseConstructorInjectionIsNotPossible
        .Resolve<IDigeneticaAnalytics>();

    public static AppMetrica AppMetrica { get; } = DI.ResolverBecauseConstructorInjectionIsNotPossible
        .Resolve<AppMetrica>();

    public static IEcomTracker Ecom { get; } = DI.ResolverBecauseConstructorInjectionIsNotPossible
        .Resolve<IEcomTracker>();
}

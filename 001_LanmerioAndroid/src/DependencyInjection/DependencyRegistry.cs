/*
 * Wires the Android layer into the DryIoc container. It first registers every concrete fragment
 * class in this assembly twice, then registers platform services, dialog services, navigation
 * overrides and managers with their lifetimes. Register must run before anything resolves from the
 * container, because DIFragmentFactory looks fragments up by the keys set here and the dialog
 * services depend on that factory. Singletons share one instance for the container's life,
 * Transient entries are built on each resolution, and entries without a reuse argument take the
 * container's default.
 */
using System.Linq;
using Android.Runtime;
using AndroidX.Fragment.App;
using Lanmerio.Android.AppAnalytics.Appmetrica;
using Lanmerio.Android.AppAnalytics.YandexMetrica;
using Lanmerio.Android.Analytics.MindboxSdk;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Authorization.Managers;
using Lanmerio.Android.LanmerioPay.Services;
using Lanmerio.Android.Base;
using Lanmerio.Android.Cashback.Wallet;
using Lanmerio.Android.Common;
using Lanmerio.Android.Common.Network;
using Lanmerio.Android.Dialogs;
using Lanmerio.Android.Ecom.PriceChecker;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Firebase;
using Lanmerio.Android.HardUpdate;
using Lanmerio.Android.Navigation;
using Lanmerio.Android.NewYearGame;
using Lanmerio.Android.Pilot;
using Lanmerio.Android.Profile.Orders.Services;
using Lanmerio.Android.Profile.SocialStatus;
using Lanmerio.Android.Promotions.ExtraPromotions;
using Lanmerio.Android.SafeEntrance;
using Lanmerio.Android.Sms;
using Lanmerio.Android.SupportChat;
using Lanmerio.Common.Analytics.MindboxSdk;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Cashback.Wallet;
using Lanmerio.Common.Common;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.Pilot.Managers;
using Lanmerio.Common.LanmerioPay.Services;
using Lanmerio.Common.Profile.Orders.Services;
using Lanmerio.Common.Networking;
using Lanmerio.Common.SafeEntrance.Managers;
using Lanmerio.Common.SupportChat;
using DryIoc;
using Java.Lang;
using Lanmerio.Android.PushNotifications;
using Lanmerio.Android.Deeplinks;

namespace Lanmerio.Android.DependencyInjection
{
    static class DependencyRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            RegisterAllFragments(registrator);
            registrator.Register<IMindboxPlatformSdk, MindboxAndroidSdk>(Reuse.Singleton);
            registrator.Register<IMetricaPlatformSdk, MetricaAndroidSdk>(Reuse.Singleton);
            registrator.Register<YandexMetricaDeviceIdListener>(Reuse.Singleton);
            // The dialog services take FragmentFactory in their constructors, so they receive this
            // container-backed factory instead of Android's default one.
            registrator.Register<FragmentFactory, DIFragmentFactory>();
            registrator.Register<ActivityCallbackResponder>(Reuse.Singleton);
            registrator.Register<IDeviceService, AndroidDeviceService>(Reuse.Singleton);
            registrator.Register<IAppAvailabilityService, AndroidAppAvailabilityService>(Reuse.Singleton);
            registrator.Register<IInfoMessageService, DroidInfoMessageService>(Reuse.Singleton);
            registrator.Register<ICurrentStoreSelectDialog, DroidCurrentStoreSelectDialog>(Reuse.Singleton);
            registrator.Register<IWaitListDialogService, WaitListDialogService>(Reuse.Singleton);
            registrator.Register<IModificationsDialogService, ModificationsDialogService>(Reuse.Singleton);
            registrator.Register<IRestartService, DroidRestartService>(Reuse.Singleton);
            registrator.Register<IDeeplinkManager, DeeplinkManager>(Reuse.Singleton);
            registrator.Register<DroidPopupQueue>();
            
            // Four implementations are registered under the same service type without keys, so
            // they are meant to be resolved together as a collection; resolving a single
            // INavigationOverride would be ambiguous.
            registrator.Register<INavigationOverride, AuthorizationNavigationOverride>();
            registrator.Register<INavigationOverride, SelfScanNavigationOverride>();
            registrator.Register<INavigationOverride, SocialStatusNavigationOverride>();
            registrator.Register<INavigationOverride, GameNavigationOverride>();
            
            // Manager
            registrator.Register<ILocationPermissionManager, DefaultLocationPermissionManager>(Reuse.Singleton);
            registrator.Register<IWalletPassManager, WalletPassManager>(Reuse.Singleton);
            
            // Services
            registrator.Register<AndroidNotificationService>(Reuse.Singleton);
            
            // RegisterMany exposes one singleton instance under the service types the class
            // implements, so each of those types resolves to the same object.
            registrator.RegisterMany<NavigationService>(Reuse.Singleton);
            registrator.RegisterMany<FirebaseAnalyticsService>(Reuse.Singleton);
            registrator.RegisterMany<HardUpdateManager>(Reuse.Singleton);
            registrator.RegisterMany<ExtraPromotionService>(Reuse.Singleton);
            registrator.RegisterMany<AndroidSafeEntranceStateObserver>(Reuse.Singleton);
            registrator.Register<IBiometryManager, AndroidBiometricService>();
            registrator.Register<ILoginManager, LoginManager>(Reuse.Singleton);
            registrator.Register<IPilotManager, global::Lanmerio.Android.Pilot.PilotManager>(Reuse.Singleton);
            registrator.Register<ILanmerioPayDialogManager, LanmerioPayDialogManager>(Reuse.Transient);
            registrator.Register<ICancelOrderManager, CancelOrderManager>(Reuse.Transient);
            registrator.Register<IHttpMessageHandler, LanmerioMessageHandler>(Reuse.Transient);
            registrator.Register<IPickerOptionsProvider, PickerOptionsProvider>(Reuse.Transient);
            registrator.RegisterMany<GmsDroidSmsRetriever>(Reuse.Singleton);
        }

        private static void RegisterAllFragments(IRegistrator registrator)
        {
            // Scans this assembly by reflection for non-abstract classes assignable to the
            // AndroidX Fragment type, which includes indirect subclasses.
            var androidFragmentType = typeof(Fragment);

            var fragmentTypes = typeof(DependencyRegistry).Assembly.GetTypes()
                .Where(type => type.IsClass && !type.IsAbstract && androidFragmentType.IsAssignableFrom(type));

            foreach (var fragmentType in fragmentTypes)
            {
                // The key is the fragment's Java class name, which for a class carrying a Register
                // attribute, such as DevMenuFragment, is the name given in the attribute. It
                // matches the className Android passes to FragmentFactory.Instantiate when it
                // recreates fragments, so DIFragmentFactory can find the fragment by that name.
                registrator.Register(androidFragmentType, fragmentType, serviceKey: Class.FromType(fragmentType).Name);
                // A second, unkeyed registration by concrete type lets code resolve a specific
                // fragment class directly instead of by name.
                registrator.Register(fragmentType);
            }
        }
    }
}

/*
 * Sets up process-wide formatting, task error handling and UI-thread dispatch, then builds the
 * DryIoc container. The static constructor runs before DIContainer is first called, so these
 * global settings are in place before any service is created. DIContainer registers core services
 * directly and hands each feature area to its own registry class. It then lets the caller add
 * external registrations, validates the container and passes it to DI.Setup before returning it.
 */
using System;
using System.Globalization;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.Onboardings.Infrastructure;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.Analytics.YandexAppMetrica.DataStores;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Cashback;
using Lanmerio.Common.Cashback.Transactions.Infrastructure;
using Lanmerio.Common.Cashback.Wallet;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.DeveloperMenu;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.PriceChecker;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.DependencyRegistry;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Maintenance;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Networking;
using Lanmerio.Common.NewYearGame;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Processing;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.GiftCards.Infrastructure;
using Lanmerio.Common.Profile.Stores.Infrastructure;
using Lanmerio.Common.Profile.WaitList;
using Lanmerio.Common.Recommendations;
using Lanmerio.Common.Reviews;
using Lanmerio.Common.SafeEntrance.DependencyRegistry;
using Lanmerio.Common.Splash;
using Lanmerio.Common.Streams;
using Lanmerio.Common.SupportChat;
using Lanmerio.Common.Tooltips;
using Lanmerio.Common.UniversalLinks;
using Lanmerio.Common.Vpn;
using DryIoc;
using EBind;
using AsyncAwaitBestPractices;
using Refit;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using Akavache;

namespace Lanmerio.Common;

public static class Setup
{
	static Setup()
	{
		// The ru-RU separators are set explicitly: with them, 1234567.5 formatted as "N1" becomes
		// 1 234 567,5, where each group gap is a non-breaking space so a number is not split
		// across lines.
		var cultureInfo = new CultureInfo("ru-RU");

		cultureInfo.NumberFormat.NumberDecimalSeparator = ",";
		cultureInfo.NumberFormat.CurrencyDecimalSeparator = ",";
		cultureInfo.NumberFormat.NumberGroupSeparator = "\u00A0";
		cultureInfo.NumberFormat.CurrencyGroupSeparator = "\u00A0";
		
		// CurrentCulture covers only the calling thread, so DefaultThreadCurrentCulture is also
		// set for threads that start later.
		CultureInfo.CurrentCulture = cultureInfo;
		CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
		// Every SafeFireAndForget task that faults is passed here, where it is logged as a crash
		// and also reported to developer analytics.
		SafeFireAndForgetExtensions.SetDefaultExceptionHandling(ex =>
		{
			var type = nameof(SafeFireAndForgetExtensions);
			var message = $"{type}: {ex}";
			// The log service is resolved when an exception arrives, not here, because the
			// container is not built while this constructor runs. IfUnresolved.Throw makes a
			// missing registration raise instead of yielding null.
			DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ILogService>(IfUnresolved.Throw).LogError(type, message, LogType.Crash, SystemType.MobileApp);
			DevAnalytics.Report(type, ex);
		});
		
		// EBind property assignments and bound actions are queued onto the UI thread, and
		// BeginInvokeOnMainThread does not wait for them to run.
		EBinding.AssignmentDispatchDelegate = MainThread.BeginInvokeOnMainThread;
		EBinding.ActionDispatchDelegate = MainThread.BeginInvokeOnMainThread;

		Registrations.Start("Lanmerio-Mobile");
	}

	/// <summary>
	/// registerExternal receives the container after all shared registrations, so the caller can
	/// add services that depend on those registered here.
	/// </summary>
	public static Container DIContainer(Action<IRegistrator> registerExternal)
	{
		// Interpretation resolves services without compiling expressions. The second rule lets
		// transient IDisposable types be registered without DryIoc throwing.
		var container = new Container(rules => rules
			.WithUseInterpretation()
			.WithoutThrowOnRegisteringDisposableTransient());

		// Registrations without a Reuse argument, such as this one and ICertificatePinner, are
		// transient, so each resolve creates a new instance.
		container.Register<IApplicationInitializer, ApplicationInitializer>();
		container.Register<IEnvironmentManager, EnvironmentManager>(Reuse.Singleton);
		container.Register<CoreHttpMessageHandler>(Reuse.Singleton);
        container.Register<ICertificatePinner, CertificatePinner>();
		container.Register<DefaultErrorTranslator>(Reuse.Singleton);
		container.Register<ErrorTracker>(Reuse.Singleton);

		container.Register<IExcelService, ExcelService>(Reuse.Singleton);
		container.Register<IApplicationStateManager, ApplicationStateManager>(Reuse.Singleton);
		container.Register<IViewModelStateManager, ViewModelStateManager>(Reuse.Singleton);
		container.Register<INavigationContext, NavigationContext>(Reuse.Singleton);
		container.Register<IExternalAppsLinkCreator, ExternalAppsLinkCreator>(Reuse.Singleton);
		container.Register<IUniversalLinksService, UniversalLinksService>(Reuse.Singleton);
		container.Register<IApplicationSettings, ApplicationSettings>(Reuse.Singleton);
		
		container.Register<UrlNavigationHandler>(Reuse.Singleton);

		container.Register<IVpnChecker, VpnChecker>(Reuse.Singleton);
		
		container.Register<IDataBroker, DataBroker>(Reuse.Singleton);

		// RegisterMany uses one singleton factory for all of MaintenanceManager's service types,
		// so each of them resolves to the same instance.
		container.RegisterMany<MaintenanceManager>(Reuse.Singleton);

		container.Register<ILogoutService, LogoutService>(Reuse.Singleton);
		
		container.Register<IContactsLoader, ContactsLoader>(Reuse.Singleton);
		
		container.Register<ScreenDataStore>(Reuse.Singleton);
		
		container.Register<ILottieFetcher, LottieFetcher>(Reuse.Singleton);
		
		// The Refit settings use a Newtonsoft serializer with default JsonSerializerSettings. They
		// are built once, on first resolve, and then shared.
		container.RegisterDelegate<RefitSettings>(_ => new RefitSettings(new NewtonsoftJsonContentSerializer(new JsonSerializerSettings())), Reuse.Singleton);

		container.Register<IShowQtyDialog, ShowQtyDialog>(Reuse.Singleton);

		#region ViewModels

		ViewModelRegistry.Register(container);

		#endregion ViewModels

		#region ApiServices

		StreamsDependencyRegistry.Register(container);
		AddressDependencyRegistry.Register(container);
		DynamicFeedbackDependencyRegistry.Register(container);
		AdminToolDependencyRegistry.Register(container);
		OnboardingsDependencyRegistry.Register(container);
		ProcessingDependencyRegistry.Register(container);
		DevMenuDependencyRegistry.Register(container);
		EcomDependencyRegistry.Register(container);
		CatalogDependencyRegistry.Register(container);
		SearchDependencyRegistry.Register(container);
		CartDependencyRegistry.Register(container);
		PersonalCabinetDependencyRegistry.Register(container);
		LogMenuDependencyRegistry.Register(container);
		PriceCheckerDependencyRegistry.Register(container);
		InfoPagesDependencyRegistry.Register(container);
		CacheServiceDependencyRegistry.Register(container);
		NewYearGameDependencyRegistry.Register(container);
		SupportChatDependencyRegistry.Register(container);
		GiftCardsDependencyRegistry.Register(container);
		CashbackDependencyRegistry.Register(container);
		WalletDependencyRegistry.Register(container);
		AnalyticsDependencyRegistry.Register(container);
		OrdersDependencyRegistry.Register(container);
		FavoritesDependencyRegistry.Register(container);
		WaitListDependencyRegistry.Register(container);
		StoresDependencyRegistry.Register(container);
		RecommendationDependencyRegistry.Register(container);
		AddReviewDependencyRegistry.Register(container);
		TransactionsDependencyRegistry.Register(container);
		SafeEntranceDependencyRegistry.Register(container);
		LoyaltyDependencyRegistry.Register(container);
		TooltipsDependencyRegistry.Register(container);
		NetworkDependencyRegistry.Register(container);

		#endregion ApiServices
		
		registerExternal(container);

		// Validation runs only once the registrations are complete, including the external ones,
		// and before DI.Setup is called.
		container.Validate();
		
		DI.Setup(container);

		return container;
	}
}

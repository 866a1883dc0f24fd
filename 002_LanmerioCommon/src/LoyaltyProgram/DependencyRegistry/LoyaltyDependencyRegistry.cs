/*
 * Registers the loyalty program with a DryIoc container: two Refit API clients, a URL provider,
 * and the services, managers, repositories and feedback helpers built on them. Nearly everything
 * is a singleton, so every consumer gets the same instance and any state it holds is shared for
 * the container's lifetime. The URL provider and three item view models are registered without a
 * reuse argument, so they follow the container's default reuse instead.
 */
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.LoyaltyProgram.Services.Infrastructure;
using Lanmerio.Common.LoyaltyProgram.Services.TransactionDetails;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Feedback;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration.DataProviders;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using Lanmerio.Common.LoyaltyProgram.ViewModels.NewLoyaltyCard;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.TransactionDetails.Repository;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.TransactionDetails;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.LoyaltyProgram.DependencyRegistry
{
    static class LoyaltyDependencyRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            // Both clients are built lazily on first resolve. This one targets
            // LoyaltyProgramUrlProvider and uses the core handler directly, while the admin client
            // below targets AdminToolBaseUrlProvider and wraps the same handler in a Token
            // auth-schema handler.
            registrator.RegisterDelegate(resolverContext =>
                RestService.For<ILoyaltyProgramApi>(new EnvironmentHttpClient(resolverContext.Resolve<LoyaltyProgramUrlProvider>(), resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>()), resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);
            registrator.RegisterDelegate(resolverContext =>
                RestService.For<ILoyaltyProgramAdminApi>(new EnvironmentHttpClient(resolverContext.Resolve<AdminToolBaseUrlProvider>(), resolverContext.Resolve<IEnvironmentManager>(), new HttpMessageAuthSchemaHandler("Token", resolverContext.Resolve<CoreHttpMessageHandler>())), resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);

            // Although this provider isn't a singleton, the singleton client delegate above
            // resolves it only once, so only the first instance feeds that client.
            registrator.Register<LoyaltyProgramUrlProvider>();

            registrator.Register<ILoyaltyProgramRequestsProvider, LoyaltyProgramRequestsProvider>(Reuse.Singleton);

            registrator.Register<ILoyaltyTriggersManager, LoyaltyTriggersManager>(Reuse.Singleton);
            registrator.Register<ILoyaltyManager, LoyaltyManager>(Reuse.Singleton);
            registrator.Register<ILoyaltyProgramBalanceService, LoyaltyProgramBalanceService>(Reuse.Singleton);
            registrator.Register<ILoyaltyCardService, LoyaltyCardService>(Reuse.Singleton);
            // RegisterMany exposes LoyaltyCardManager under the types it implements, all sharing
            // one singleton instance.
            registrator.RegisterMany<LoyaltyCardManager>(Reuse.Singleton);
            registrator.Register<ILoyaltyProgramPurchasesHistoryService, LoyaltyProgramPurchasesHistoryService>(Reuse.Singleton);
            registrator.Register<ILoyaltyPurchasesRepository, LoyaltyPurchasesRepository>(Reuse.Singleton);
            registrator.Register<ITransactionDetailsService, TransactionDetailsService>(Reuse.Singleton);
            registrator.Register<ITransactionDetailsRepository, TransactionDetailsRepository>(Reuse.Singleton);

            registrator.Register<ILoyaltyPointsExpirationService, LoyaltyPointsExpirationService>(Reuse.Singleton);
            registrator.Register<ILoyaltyExpirationPointsDataProvider, LoyaltyExpirationPointsDataProvider>(Reuse.Singleton);

            registrator.Register<ILoyaltySocialStatusService, LoyaltySocialStatusService>(Reuse.Singleton);
            registrator.Register<ILoyaltyPersonalizedGreetingsService, LoyaltyPersonalizedGreetingsService>(Reuse.Singleton);
            registrator.Register<ILoyaltyPersonalizedGreetingsManager, LoyaltyPersonalizedGreetingManager>(Reuse.Singleton);

            registrator.Register<IPointsTransferService, PointsTransferService>(Reuse.Singleton);
            registrator.Register<IPointsTransferManager, PointsTransferManager>(Reuse.Singleton);

            registrator.Register<IFeedbackContactsProvider, FeedbackContactsProvider>(Reuse.Singleton);
            registrator.Register<IFeedbackUserDataCollector, FeedbackUserDataCollector>(Reuse.Singleton);

            // Without a reuse argument these view models need not be shared, so separate consumers
            // can each get their own object.
            registrator.Register<NewLoyaltyBalanceItemViewModel>();
            registrator.Register<HintItemViewModel>();
            registrator.Register<SumDetailsSectionViewModel>();
        }
    }
}

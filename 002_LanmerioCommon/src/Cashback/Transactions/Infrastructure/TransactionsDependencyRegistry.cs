/*
 * Registers the transactions feature in DryIoc: the Refit API client, the service and the view
 * models.
 */
using DryIoc;

namespace Lanmerio.Common.Cashback.Transactions.Infrastructure;

using Lanmerio.Common.Cashback.Transactions.Services;
using Lanmerio.Common.Networking;
using Refit;
using Lanmerio.Common.Cashback.Transactions.ViewModels.History;

internal static class TransactionsDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        // The Refit client is built over an EnvironmentHttpClient from the URL provider,
        // environment manager and shared message handler. It is a singleton, so it is created once
        // at first resolution, and the provider is resolved then rather than at registration.
        registrator.RegisterDelegate<ITransactionsApi>(resolverContext => RestService.For<ITransactionsApi>(
        new EnvironmentHttpClient(
         resolverContext.Resolve<TransactionsBaseUrlProvider>(),
         resolverContext.Resolve<IEnvironmentManager>()!,
         resolverContext.Resolve<CoreHttpMessageHandler>()),
         resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);

        // A singleton, so it holds the one API client for the app's lifetime.
        registrator.Register<ITransactionsService, TransactionsService>(Reuse.Singleton);

        // Registered without a reuse argument, so it takes the container's default lifetime.
        registrator.Register<TransactionsBaseUrlProvider>();
        registrator.Register<TransactionItemViewModel>();
        registrator.Register<TransactionTypeItemViewModel>();
    }
}

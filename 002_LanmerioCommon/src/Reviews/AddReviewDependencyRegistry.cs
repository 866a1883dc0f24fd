/*
 * Wires the review feature into the DryIoc container. Two Refit API clients are built as
 * singletons over an EnvironmentHttpClient that combines a base URL provider, the environment
 * manager and the shared core message handler. The URL provider and the review services are
 * registered after them.
 */
using DryIoc;
using Refit;
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Reviews
{
    internal static class AddReviewDependencyRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            // The lambda runs only at first resolution, so the URL provider registered further
            // down is already available, and that one client instance is then reused.
            registrator.RegisterDelegate<IReviewsMneniyaApi>(resolverContext =>
                RestService.For<IReviewsMneniyaApi>(
                    new EnvironmentHttpClient(
                        resolverContext.Resolve<ReviewsMneniyaBaseUrlProvider>(),
                        resolverContext.Resolve<IEnvironmentManager>(),
                        resolverContext.Resolve<CoreHttpMessageHandler>()),
                    resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);

            // Built the same way, but it takes its base URL from the Ecom provider.
            registrator.RegisterDelegate<IReviewsEcomApi>(resolverContext =>
                RestService.For<IReviewsEcomApi>(
                    new EnvironmentHttpClient(
                        resolverContext.Resolve<Ecom.EcomBaseUrlProvider>(),
                        resolverContext.Resolve<IEnvironmentManager>(),
                        resolverContext.Resolve<CoreHttpMessageHandler>()),
                    resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);

            // No reuse is passed here, so the container's default reuse applies.
            registrator.Register<ReviewsMneniyaBaseUrlProvider>();
            registrator.Register<ReviewsMneniyaService>();
            registrator.Register<ReviewsEcomService>();
            registrator.Register<ReviewCheckAddingService>();
        }
    }
}

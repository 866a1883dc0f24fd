/*
 * Registers the personal-cabinet services with a DryIoc registrator, so it must run before any of
 * them is resolved. The API client is built by a factory delegate from resolved pieces; the rest
 * are plain type mappings, some pinned as singletons.
 */
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet.Authorization.AuthPush;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;
using Lanmerio.Common.Profile;
using DryIoc;
using Refit;

namespace Lanmerio.Common.PersonalCabinet;

internal static class PersonalCabinetDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        // Reuse.Singleton means this delegate runs on first resolution only, so one HTTP client
        // and one API proxy are shared. IEnvironmentManager, CoreHttpMessageHandler and
        // RefitSettings must be registered elsewhere, or resolution fails.
        registrator.RegisterDelegate(resolverContext =>
        {
            var personalCabinetBaseUrlProvider = new PersonalCabinetBaseUrlProvider();
            var environmentManager = resolverContext.Resolve<IEnvironmentManager>();
            var coreHttpMessageHandler = resolverContext.Resolve<CoreHttpMessageHandler>();
            var httpClient = new EnvironmentHttpClient(personalCabinetBaseUrlProvider, environmentManager,
                coreHttpMessageHandler);
            var refitSettings = resolverContext.Resolve<RefitSettings>();
            // Refit generates the IPersonalCabinetApi implementation here, sending requests
            // through the supplied client and serializing with the resolved settings.
            var result = RestService.For<IPersonalCabinetApi>(httpClient, refitSettings);
            return result;
        }, Reuse.Singleton);

        // With no reuse given, this follows the container's default reuse rather than sharing one
        // instance like the next three.
        registrator.Register<IPersonalCabinetService, PersonalCabinetService>();
        registrator.Register<ITokenService, TokenService>(Reuse.Singleton);
        registrator.Register<IPersistence, Persistence>(Reuse.Singleton);
        registrator.Register<IUserContext, UserContext>(Reuse.Singleton);

        registrator.Register<IRequestExecutor, RequestExecutor>(Reuse.Singleton);
        registrator.Register<IPolicyProvider, PolicyProvider>(Reuse.Singleton);

        registrator.Register<AuthorizationCacheInteractor>();
        // PinInteractor is the only singleton among these interactors, so any state it holds
        // survives across resolutions.
        registrator.Register<PinInteractor>(Reuse.Singleton);
        registrator.Register<ProfileInteractor>();
        registrator.Register<CheckAccountInteractor>();
        registrator.Register<EmailInteractor>();
        registrator.Register<LogoutInteractor>();

        registrator.Register<DefaultPersonalCabinetErrorHandler>();

        registrator.Register<PinRetryFreezeManager>(reuse: Reuse.Singleton);

        registrator.Register<SubscriptionUpdateUseCase>(reuse: Reuse.Singleton);
        registrator.Register<SubscriptionsService>(reuse: Reuse.Singleton);

        registrator.Register<AuthPushListener>(reuse: Reuse.Singleton);

        registrator.Register<IUserAccountDeletionService, UserAccountDeletionService>(reuse: Reuse.Singleton);
    }
}

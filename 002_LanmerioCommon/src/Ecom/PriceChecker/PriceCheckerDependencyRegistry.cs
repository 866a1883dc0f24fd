/*
 * Registers the price checker services in the DryIoc container. It registers two Refit clients as
 * singletons: the main API on the price checker base URLs and the events API on the personal
 * cabinet base URLs. Both share the container's environment manager, HTTP message handler and
 * Refit settings.
 */
using Lanmerio.Common.Managers.UniversalLink;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Ecom.PriceChecker;

internal static class PriceCheckerDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        registrator.RegisterDelegate(
            _ => RestService.For<IPriceCheckerApi>(
                new EnvironmentHttpClient(
                    new PriceCheckerBaseUrlProvider(),
                    _.Resolve<IEnvironmentManager>(),
                    _.Resolve<CoreHttpMessageHandler>()),
                _.Resolve<RefitSettings>()),
            Reuse.Singleton);
        
        // The events API is built on PersonalCabinetBaseUrlProvider, not the price checker
        // provider, so events go to the personal cabinet hosts of the current environment.
        registrator.RegisterDelegate(
            _ => RestService.For<IPriceCheckerEventsApi>(
                new EnvironmentHttpClient(
                    new PersonalCabinetBaseUrlProvider(),
                    _.Resolve<IEnvironmentManager>(),
                    _.Resolve<CoreHttpMessageHandler>()),
                _.Resolve<RefitSettings>()),
            Reuse.Singleton);

        registrator.Register<PriceCheckerService>();
        registrator.Register<UniversalLinkChecker>();
        registrator.Register<UniversalLinkLoader>();
        registrator.Register<UniversalLinkParser>();
        
        registrator.Register<PriceChecker>();
        // A singleton, so every screen sees the same in-memory BackFromAddressWithNoStore flag and
        // cached store.
        registrator.Register<PriceCheckerContext>(Reuse.Singleton);
    }
}

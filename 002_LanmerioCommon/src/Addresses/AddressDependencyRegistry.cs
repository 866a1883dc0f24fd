/*
 * Registers the address services as singletons: the suggestions client, the location provider and
 * the three lookups the container builds on them.
 */
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.AddressStoreSelection.Logic;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Addresses;

/// <summary>
/// Registers address suggestion, geolocation and region lookup.
/// </summary>
public static class AddressDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        registrator.RegisterDelegate(resolverContext =>
        {
            // The suggestions client uses the ecom base URL with the shared environment manager
            // and core message handler. It is built once, on first resolve.
            var api = new EnvironmentHttpClient(resolverContext.Resolve<EcomBaseUrlProvider>(),
                resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>());

            return RestService.For<IAddressSuggestionsApi>(api, resolverContext.Resolve<RefitSettings>());
        }, Reuse.Singleton);

        registrator.Register<ILocationProvider, LocationProvider>(Reuse.Singleton);
        registrator.Register<SuggestAddressesUseCase>(Reuse.Singleton);
        registrator.Register<GeolocateAddressUseCase>(Reuse.Singleton);
        registrator.Register<RegionLocator>(Reuse.Singleton);
    }
}

/*
 * Registers the stream API as a singleton Refit proxy over an EnvironmentHttpClient that uses the
 * stream base URL provider, and registers StreamsService with default reuse.
 */
using Lanmerio.Common.Networking;
using Refit;
using DryIoc;

namespace Lanmerio.Common.Streams;

public static class StreamsDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        registrator.RegisterDelegate(
            resolverContext => RestService.For<IStreamApi>(new EnvironmentHttpClient(
                new StreamBaseUrlProvider(), resolverContext.Resolve<IEnvironmentManager>(), resolverContext.Resolve<CoreHttpMessageHandler>()),
                resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);

        registrator.Register<StreamsService>();
    }
}

using System.Net;
using DryIoc;

namespace Lanmerio.Common.Networking;

/// <summary>
/// Registers the parts of the HTTP stack that CoreHttpMessageHandler is built from; the handler,
/// the environment manager, the certificate pinner and the error tracker are registered in Setup.
/// </summary>
internal static class NetworkDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        registrator.Register<RequestLoggingProcessor>(Reuse.Singleton);
        // One cookie jar for the platform message handlers, so a cookie one client receives goes out with the others.
        registrator.RegisterDelegate(_ => new CookieContainer(), Reuse.Singleton);
        registrator.Register<IHeaderInjector, CookieHeaderInjector>(Reuse.Singleton);
    }
}

/*
 * Registers the support chat in the DryIoc container. Both Refit clients are built by delegates.
 * Each one gets an EnvironmentHttpClient made from its own base URL provider, the environment
 * manager and the shared core handler, plus the app's RefitSettings, and is kept as a singleton.
 * The uploader, the socket service and the message manager are singletons too, so every resolve
 * shares one chat history and one socket.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Networking;
using Lanmerio.Common.SupportChat.ItemViewModels;
using DryIoc;
using Refit;

namespace Lanmerio.Common.SupportChat;

/// <summary>
/// Registers the support chat: its API clients, the file uploader, the socket, the message manager
/// and the message row view models the chat screen creates through factories.
/// </summary>
internal static class SupportChatDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        // The chat REST API uses the admin tool's base URL provider, the same one the socket
        // service uses.
        registrator.RegisterDelegate(
            resolverContext => RestService.For<ISupportChatAPI>(
                new EnvironmentHttpClient(
                    resolverContext.Resolve<AdminToolBaseUrlProvider>(),
                    resolverContext.Resolve<IEnvironmentManager>(),
                    resolverContext.Resolve<CoreHttpMessageHandler>()),
                resolverContext.Resolve<RefitSettings>()),
            Reuse.Singleton);

        registrator.RegisterDelegate(
            resolverContext => RestService.For<IBeesenderFileServiseAPI>(
                new EnvironmentHttpClient(
                    resolverContext.Resolve<BeesenderFileServiseUrlProvider>(),
                    resolverContext.Resolve<IEnvironmentManager>(),
                    resolverContext.Resolve<CoreHttpMessageHandler>()),
                resolverContext.Resolve<RefitSettings>()),
            Reuse.Singleton);

        // The file service URL provider must be registered for the uploader client delegate above
        // to resolve it.
        registrator.Register<BeesenderFileServiseUrlProvider>(Reuse.Singleton);
        registrator.Register<IBeesenderFileUploader, BeesenderFileUploader>(Reuse.Singleton);
        registrator.Register<ISupportChatMessageService, SupportChatMessageService>(Reuse.Singleton);
        registrator.Register<SupportChatMessageManager>(Reuse.Singleton);

        // Row view models are registered without reuse, so each resolve yields a fresh row for its
        // message.
        registrator.Register<IncomingMessageViewModel>();
        registrator.Register<OutgoingMessageViewModel>();
    }
}

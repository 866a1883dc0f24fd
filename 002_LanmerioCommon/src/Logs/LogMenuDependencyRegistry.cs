/*
 * Adds two singletons to a DryIoc container: a Refit IFeedbackApi client and the log service. The
 * client delegate runs once, on first resolve, building an EnvironmentHttpClient from the
 * admin-tool URL provider, the environment manager and a Token auth-schema handler around the core
 * handler.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Feedback;
using Lanmerio.Common.Networking;
using DryIoc;
using Refit;

namespace Lanmerio.Common.Logs
{
	static class LogMenuDependencyRegistry
	{
		public static void Register(IRegistrator registrator)
		{
			registrator.RegisterDelegate(resolverContext =>
				RestService.For<IFeedbackApi>(new EnvironmentHttpClient(resolverContext.Resolve<AdminToolBaseUrlProvider>(), resolverContext.Resolve<IEnvironmentManager>(), new HttpMessageAuthSchemaHandler("Token", resolverContext.Resolve<CoreHttpMessageHandler>())), resolverContext.Resolve<RefitSettings>()), Reuse.Singleton);

			registrator.Register<ILogService, LogService>(Reuse.Singleton);
		}
	}
}

/*
 * Registers ChangeEnvironmentUseCase with a DryIoc registrator so it can be resolved.
 */
using DryIoc;

namespace Lanmerio.Common.DeveloperMenu
{
	internal static class DevMenuDependencyRegistry
	{
		public static void Register(IRegistrator registrator)
		{
			registrator.Register<ChangeEnvironmentUseCase>();
		}
	}
}

/*
 * Registers the safe-entrance manager and context as singletons under their interfaces, so all
 * resolvers share one instance of each.
 */
using Lanmerio.Common.SafeEntrance.Managers;
using DryIoc;

namespace Lanmerio.Common.SafeEntrance.DependencyRegistry;

internal static class SafeEntranceDependencyRegistry
{
    public static void Register(IRegistrator registrator)
    {
        registrator.Register<ISafeEntranceManager, SafeEntranceManager>(Reuse.Singleton);
        registrator.Register<ISafeEntranceContext, SafeEntranceContext>(Reuse.Singleton);
    }
} 

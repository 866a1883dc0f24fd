/*
 * Registers CacheService as the single shared ICache in the DryIoc container.
 */
using DryIoc;

namespace Lanmerio.Common.Cache
{
    public static class CacheServiceDependencyRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            registrator.Register<ICache, CacheService>(Reuse.Singleton);
        }
    }
}

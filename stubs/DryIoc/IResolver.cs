// Stand-in for the DryIoc package (not served by the registry): the resolving side of the container.
using System;

namespace DryIoc
{
    public interface IResolver
    {
        /// <summary>Resolves the service registered under serviceKey (null: the default registration).</summary>
        object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved);
    }

    /// <summary>What a RegisterDelegate factory receives to resolve its own dependencies.</summary>
    public interface IResolverContext : IResolver, IDisposable
    {
    }
}

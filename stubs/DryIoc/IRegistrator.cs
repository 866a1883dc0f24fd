// Stand-in for the DryIoc package (not served by the registry): the registering side of the container.
using System;

namespace DryIoc
{
    public interface IRegistrator
    {
        /// <summary>Registers implementationType, built by constructor injection, as serviceType.</summary>
        void Register(Type serviceType, Type implementationType, IReuse reuse = null, object serviceKey = null);

        /// <summary>Registers a factory delegate as serviceType.</summary>
        void RegisterDelegate(Type serviceType, Func<IResolverContext, object> factoryDelegate, IReuse reuse = null, object serviceKey = null);

        /// <summary>Registers implementationType under itself and each interface and base class it has,
        /// all sharing one factory, so a singleton is one instance whatever type it is asked as.</summary>
        void RegisterMany(Type implementationType, IReuse reuse = null, object serviceKey = null);
    }

    public interface IContainer : IRegistrator, IResolverContext
    {
    }
}

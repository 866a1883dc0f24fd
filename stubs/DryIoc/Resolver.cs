// Stand-in for the DryIoc package (not served by the registry): the Resolve overloads the project calls.
using System;

namespace DryIoc
{
    public static class Resolver
    {
        public static TService Resolve<TService>(this IResolver resolver, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
            (TService)resolver.Resolve(typeof(TService), null, ifUnresolved);

        public static TService Resolve<TService>(this IResolver resolver, object serviceKey, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
            (TService)resolver.Resolve(typeof(TService), serviceKey, ifUnresolved);

        public static object Resolve(this IResolver resolver, Type serviceType, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
            resolver.Resolve(serviceType, null, ifUnresolved);
    }
}

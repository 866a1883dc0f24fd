// Stand-in for the DryIoc package (not served by the registry): the generic Register overloads the project calls.
using System;

namespace DryIoc
{
    public static class Registrator
    {
        public static void Register<TService, TImplementation>(this IRegistrator registrator, IReuse reuse = null, object serviceKey = null)
            where TImplementation : TService =>
            registrator.Register(typeof(TService), typeof(TImplementation), reuse, serviceKey);

        public static void Register<TServiceAndImplementation>(this IRegistrator registrator, IReuse reuse = null, object serviceKey = null) =>
            registrator.Register(typeof(TServiceAndImplementation), typeof(TServiceAndImplementation), reuse, serviceKey);

        public static void Register(this IRegistrator registrator, Type serviceAndImplementationType, IReuse reuse = null, object serviceKey = null) =>
            registrator.Register(serviceAndImplementationType, serviceAndImplementationType, reuse, serviceKey);

        public static void RegisterMany<TImplementation>(this IRegistrator registrator, IReuse reuse = null, object serviceKey = null) =>
            registrator.RegisterMany(typeof(TImplementation), reuse, serviceKey);

        public static void RegisterDelegate<TService>(this IRegistrator registrator, Func<IResolverContext, TService> factoryDelegate, IReuse reuse = null, object serviceKey = null) =>
            registrator.RegisterDelegate(typeof(TService), context => factoryDelegate(context), reuse, serviceKey);
    }
}

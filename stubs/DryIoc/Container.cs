// Stand-in for the DryIoc package (not served by the registry): the dependency injection container.
// Registrations map a service type (and an optional service key) to a factory: an implementation type
// built by constructor injection, or a delegate. Resolve also serves the wrappers the project asks for:
// Func<T> / Func<TArg.., T> (TArg values go to the constructor parameters of their type), Lazy<T>,
// IEnumerable<T> / T[] (every registration of T) and the container itself (IResolver, IResolverContext,
// IRegistrator, IContainer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DryIoc
{
    public class Container : IContainer
    {
        private readonly Dictionary<Type, List<Registration>> _registry = new Dictionary<Type, List<Registration>>();
        private readonly List<IDisposable> _disposableSingletons = new List<IDisposable>();
        private readonly object _singletonLock = new object();
        private readonly Rules _rules;
        private int _registrationOrder;
        private bool _disposed;

        // The factories being built on this thread, outermost first: finds recursive dependencies, also
        // through RegisterDelegate factories that resolve again.
        [ThreadStatic]
        private static List<Factory> _resolutionChain;

        public Container(Func<Rules, Rules> configure = null)
        {
            _rules = configure == null ? Rules.Default : configure(Rules.Default);
        }

        #region Registration

        public void Register(Type serviceType, Type implementationType, IReuse reuse = null, object serviceKey = null)
        {
            CheckImplementation(serviceType, implementationType, reuse);
            AddRegistration(serviceType, serviceKey, new Factory(implementationType, null, reuse ?? Reuse.Transient));
        }

        public void RegisterDelegate(Type serviceType, Func<IResolverContext, object> factoryDelegate, IReuse reuse = null, object serviceKey = null)
        {
            if (factoryDelegate == null)
                throw new ArgumentNullException(nameof(factoryDelegate));
            AddRegistration(serviceType, serviceKey, new Factory(serviceType, factoryDelegate, reuse ?? Reuse.Transient));
        }

        public void RegisterMany(Type implementationType, IReuse reuse = null, object serviceKey = null)
        {
            CheckImplementation(implementationType, implementationType, reuse);
            // One factory for every service type, so a singleton is the same instance whatever it is
            // resolved as.
            var factory = new Factory(implementationType, null, reuse ?? Reuse.Transient);
            foreach (var serviceType in GetImplementedServiceTypes(implementationType))
                AddRegistration(serviceType, serviceKey, factory);
        }

        private void CheckImplementation(Type serviceType, Type implementationType, IReuse reuse)
        {
            if (implementationType.IsAbstract || implementationType.IsInterface || implementationType.ContainsGenericParameters)
                throw new ContainerException($"Unable to register {implementationType}: it is not a concrete class.");
            if (!serviceType.IsAssignableFrom(implementationType))
                throw new ContainerException($"Unable to register {implementationType} as {serviceType}: it does not implement that service type.");
            if (_rules.ThrowOnRegisteringDisposableTransient
                && (reuse ?? Reuse.Transient).Lifespan == 0
                && typeof(IDisposable).IsAssignableFrom(implementationType))
                throw new ContainerException($"Registering the disposable {implementationType} as transient: the container will not dispose it.");
        }

        private void AddRegistration(Type serviceType, object serviceKey, Factory factory)
        {
            lock (_registry)
            {
                if (!_registry.TryGetValue(serviceType, out var list))
                    _registry[serviceType] = list = new List<Registration>();
                if (serviceKey != null && list.Any(r => Equals(r.ServiceKey, serviceKey)))
                    throw new ContainerException($"Unable to register {serviceType} with the service key {serviceKey}: that key is already registered.");
                list.Add(new Registration(serviceType, serviceKey, factory, _registrationOrder++));
            }
        }

        // The type itself, its base classes and its interfaces, public ones only, without the general
        // purpose ones (object, IDisposable, ...) that many unrelated classes share.
        private static IEnumerable<Type> GetImplementedServiceTypes(Type implementationType)
        {
            var types = new List<Type>();
            for (var type = implementationType; type != null && type != typeof(object); type = type.BaseType)
                types.Add(type);
            types.AddRange(implementationType.GetInterfaces());
            return types.Where(t => (t.IsPublic || t.IsNestedPublic) && !IsGeneralPurposeType(t)).Distinct();
        }

        private static bool IsGeneralPurposeType(Type type)
        {
            var definition = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
            return definition == typeof(IDisposable) || definition == typeof(IAsyncDisposable)
                || definition == typeof(ICloneable) || definition == typeof(IComparable) || definition == typeof(IComparable<>)
                || definition == typeof(IEquatable<>) || definition == typeof(IFormattable)
                || definition == typeof(IEnumerable) || definition == typeof(IEnumerable<>);
        }

        #endregion

        #region Resolution

        public object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved)
        {
            if (_disposed)
                throw new ContainerException("The container is disposed.");
            return ResolveCore(serviceType, serviceKey, ifUnresolved, null);
        }

        private object ResolveCore(Type serviceType, object serviceKey, IfUnresolved ifUnresolved, FuncArgs args)
        {
            var registration = FindRegistration(serviceType, serviceKey);
            if (registration != null)
                return GetOrCreate(registration, args);

            if (serviceKey == null && TryResolveWrapper(serviceType, out var wrapper))
                return wrapper;

            if (ifUnresolved == IfUnresolved.ReturnDefault)
                return serviceType.IsValueType ? Activator.CreateInstance(serviceType) : null;
            throw new ContainerException(serviceKey == null
                ? $"Unable to resolve {serviceType}: it is not registered."
                : $"Unable to resolve {serviceType} with the service key {serviceKey}: it is not registered.");
        }

        // Null when nothing is registered; throws when a single default registration is asked for but
        // several are there.
        private Registration FindRegistration(Type serviceType, object serviceKey)
        {
            List<Registration> candidates;
            lock (_registry)
            {
                if (!_registry.TryGetValue(serviceType, out var list))
                    return null;
                candidates = list.Where(r => Equals(r.ServiceKey, serviceKey)).ToList();
            }
            if (candidates.Count > 1)
                throw new ContainerException(
                    $"Expecting a single default registration of {serviceType} but found {candidates.Count}: "
                    + string.Join(", ", candidates.Select(r => r.Factory.ToString()))
                    + ". Give them service keys or resolve them as a collection.");
            return candidates.Count == 1 ? candidates[0] : null;
        }

        private List<Registration> FindAllRegistrations(Type serviceType)
        {
            lock (_registry)
                return _registry.TryGetValue(serviceType, out var list)
                    ? list.OrderBy(r => r.Order).ToList()
                    : new List<Registration>();
        }

        private object GetOrCreate(Registration registration, FuncArgs args)
        {
            var factory = registration.Factory;
            // Any reuse whose Lifespan is not zero keeps one instance per factory for the
            // container's whole life in this stub, with no scopes involved. DryIoc itself keeps a
            // scoped instance in the scope that is open when it is resolved, and throws when no
            // scope is open.
            if (factory.Reuse.Lifespan == 0)
                return Create(registration, args);

            lock (_singletonLock)
            {
                if (!factory.HasInstance)
                {
                    var instance = Create(registration, args);
                    factory.SetInstance(instance);
                    if (instance is IDisposable disposable && !ReferenceEquals(instance, this))
                        _disposableSingletons.Add(disposable);
                }
                return factory.Instance;
            }
        }

        private object Create(Registration registration, FuncArgs args)
        {
            var factory = registration.Factory;
            var chain = _resolutionChain ??= new List<Factory>();
            if (chain.Contains(factory))
                throw new ContainerException($"Recursive dependency detected while resolving {registration.ServiceType}: "
                    + string.Join(" -> ", chain.Select(f => f.ToString())) + " -> " + factory);

            chain.Add(factory);
            try
            {
                object instance;
                if (factory.Delegate != null)
                {
                    instance = factory.Delegate(this);
                    if (instance != null && !registration.ServiceType.IsInstanceOfType(instance))
                        throw new ContainerException($"The delegate registered for {registration.ServiceType} returned a {instance.GetType()}.");
                }
                else
                {
                    instance = Construct(factory.ImplementationType, args);
                }
                return instance;
            }
            finally
            {
                chain.RemoveAt(chain.Count - 1);
            }
        }

        private object Construct(Type implementationType, FuncArgs args)
        {
            var constructor = SelectConstructor(implementationType, args?.Types);
            var parameters = constructor.GetParameters();
            var values = new object[parameters.Length];
            var used = args == null ? null : new bool[args.Values.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                var argIndex = args == null ? -1 : FindArg(args.Types, used, parameter.ParameterType);
                if (argIndex >= 0)
                {
                    used[argIndex] = true;
                    values[i] = args.Values[argIndex];
                    continue;
                }
                try
                {
                    values[i] = parameter.HasDefaultValue && !CanResolve(parameter.ParameterType, null)
                        ? parameter.DefaultValue
                        : ResolveCore(parameter.ParameterType, null, IfUnresolved.Throw, null);
                }
                catch (ContainerException ex)
                {
                    throw new ContainerException($"{ex.Message}\n  as parameter \"{parameter.Name}\" of {implementationType}", ex.InnerException ?? ex);
                }
            }
            try
            {
                return constructor.Invoke(values);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private static int FindArg(Type[] argTypes, bool[] used, Type parameterType)
        {
            for (var i = 0; i < argTypes.Length; i++)
                if (!used[i] && parameterType.IsAssignableFrom(argTypes[i]))
                    return i;
            return -1;
        }

        // The one public constructor, or of several the one with the most parameters that can all be
        // served (by a registration, a wrapper, a Func argument or a default value).
        private ConstructorInfo SelectConstructor(Type implementationType, Type[] argTypes)
        {
            var constructors = implementationType.GetConstructors();
            if (constructors.Length == 0)
                throw new ContainerException($"Unable to construct {implementationType}: it has no public constructor.");
            if (constructors.Length == 1)
                return constructors[0];

            // When there are several public constructors, this stub picks the one with the most
            // parameters that can all be served. Under its default rules, DryIoc refuses to choose
            // and throws instead. It only picks a constructor with resolvable arguments when the
            // container's rules are set up for that.
            foreach (var constructor in constructors.OrderByDescending(c => c.GetParameters().Length))
            {
                var used = argTypes == null ? null : new bool[argTypes.Length];
                var servable = constructor.GetParameters().All(p =>
                {
                    var argIndex = argTypes == null ? -1 : FindArg(argTypes, used, p.ParameterType);
                    if (argIndex >= 0)
                    {
                        used[argIndex] = true;
                        return true;
                    }
                    return p.HasDefaultValue || CanResolve(p.ParameterType, null);
                });
                if (servable)
                    return constructor;
            }
            throw new ContainerException($"Unable to select a constructor of {implementationType}: none has all its parameters resolvable.");
        }

        // Whether the service has a single registration, or is a wrapper of something that has.
        private bool CanResolve(Type serviceType, object serviceKey)
        {
            List<Registration> list;
            lock (_registry)
                _registry.TryGetValue(serviceType, out list);
            var count = list == null ? 0 : list.Count(r => Equals(r.ServiceKey, serviceKey));
            if (count > 0 || serviceKey != null)
                return count == 1;

            if (IsContainerType(serviceType) || GetCollectionItemType(serviceType) != null)
                return true;
            var wrapped = GetFuncOrLazyResult(serviceType);
            return wrapped != null && CanResolve(wrapped, null);
        }

        #endregion

        #region Wrappers

        private static bool IsContainerType(Type type) =>
            type == typeof(IResolver) || type == typeof(IResolverContext) || type == typeof(IRegistrator)
            || type == typeof(IContainer) || type == typeof(Container);

        private static readonly Type[] FuncDefinitions = { typeof(Func<>), typeof(Func<,>), typeof(Func<,,>), typeof(Func<,,,>), typeof(Func<,,,,>) };

        private static Type GetFuncOrLazyResult(Type type)
        {
            if (!type.IsGenericType)
                return null;
            var definition = type.GetGenericTypeDefinition();
            var arguments = type.GetGenericArguments();
            if (definition == typeof(Lazy<>) || FuncDefinitions.Contains(definition))
                return arguments[arguments.Length - 1];
            return null;
        }

        private static Type GetCollectionItemType(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1)
                return type.GetElementType();
            if (!type.IsGenericType)
                return null;
            var definition = type.GetGenericTypeDefinition();
            return definition == typeof(IEnumerable<>) || definition == typeof(IList<>) || definition == typeof(ICollection<>)
                || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>)
                ? type.GetGenericArguments()[0]
                : null;
        }

        private bool TryResolveWrapper(Type serviceType, out object wrapper)
        {
            wrapper = null;
            if (IsContainerType(serviceType))
            {
                wrapper = this;
                return true;
            }

            var itemType = GetCollectionItemType(serviceType);
            if (itemType != null)
            {
                var items = FindAllRegistrations(itemType).Select(r => GetOrCreate(r, null)).ToList();
                wrapper = CallHelper(nameof(MakeArray), new[] { itemType }, items);
                return true;
            }

            if (!serviceType.IsGenericType)
                return false;
            var definition = serviceType.GetGenericTypeDefinition();
            var arguments = serviceType.GetGenericArguments();
            var resultType = arguments[arguments.Length - 1];
            // Like the container itself, the wrapper is refused when its result can't be resolved.
            if ((definition == typeof(Lazy<>) || FuncDefinitions.Contains(definition)) && !CanResolve(resultType, null))
                throw new ContainerException($"Unable to resolve {serviceType}: {resultType} is not registered.");
            if (definition == typeof(Lazy<>))
                wrapper = CallHelper(nameof(MakeLazy), arguments, this);
            else if (FuncDefinitions.Contains(definition))
                wrapper = CallHelper("MakeFunc" + (arguments.Length - 1), arguments, this);
            return wrapper != null;
        }

        private static object CallHelper(string name, Type[] typeArguments, object argument) =>
            typeof(Container).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(typeArguments)
                .Invoke(null, new[] { argument });

        private object ResolveWithArgs(Type serviceType, object[] values, Type[] types) =>
            ResolveCore(serviceType, null, IfUnresolved.Throw, values.Length == 0 ? null : new FuncArgs(values, types));

        private static T[] MakeArray<T>(List<object> items) => items.Cast<T>().ToArray();

        private static Lazy<T> MakeLazy<T>(Container container) =>
            new Lazy<T>(() => (T)container.ResolveWithArgs(typeof(T), Array.Empty<object>(), Type.EmptyTypes));

        private static Func<T> MakeFunc0<T>(Container container) =>
            () => (T)container.ResolveWithArgs(typeof(T), Array.Empty<object>(), Type.EmptyTypes);

        private static Func<A1, T> MakeFunc1<A1, T>(Container container) =>
            a1 => (T)container.ResolveWithArgs(typeof(T), new object[] { a1 }, new[] { typeof(A1) });

        private static Func<A1, A2, T> MakeFunc2<A1, A2, T>(Container container) =>
            (a1, a2) => (T)container.ResolveWithArgs(typeof(T), new object[] { a1, a2 }, new[] { typeof(A1), typeof(A2) });

        private static Func<A1, A2, A3, T> MakeFunc3<A1, A2, A3, T>(Container container) =>
            (a1, a2, a3) => (T)container.ResolveWithArgs(typeof(T), new object[] { a1, a2, a3 }, new[] { typeof(A1), typeof(A2), typeof(A3) });

        private static Func<A1, A2, A3, A4, T> MakeFunc4<A1, A2, A3, A4, T>(Container container) =>
            (a1, a2, a3, a4) => (T)container.ResolveWithArgs(typeof(T), new object[] { a1, a2, a3, a4 }, new[] { typeof(A1), typeof(A2), typeof(A3), typeof(A4) });

        #endregion

        #region Validation

        /// <summary>
        /// Checks every registration without creating anything: that its constructor can be chosen and
        /// each dependency down the graph is registered once (or is a wrapper of such), with no cycle.
        /// Delegate factories are opaque and count as valid. Returns the registrations that fail, each
        /// with its error; an empty array when all are fine.
        /// </summary>
        public KeyValuePair<ServiceInfo, ContainerException>[] Validate()
        {
            List<Registration> registrations;
            lock (_registry)
                registrations = _registry.Values.SelectMany(l => l).OrderBy(r => r.Order).ToList();

            var errors = new List<KeyValuePair<ServiceInfo, ContainerException>>();
            var valid = new HashSet<Factory>();
            foreach (var registration in registrations)
            {
                try
                {
                    // Several default registrations of one service are fine on their own (they are
                    // resolved as a collection); a dependency on such a service is reported.
                    CheckFactory(registration.Factory, Type.EmptyTypes, new List<Factory>(), valid);
                }
                catch (ContainerException ex)
                {
                    errors.Add(new KeyValuePair<ServiceInfo, ContainerException>(
                        new ServiceInfo(registration.ServiceType, registration.ServiceKey), ex));
                }
            }
            return errors.ToArray();
        }

        private void CheckFactory(Factory factory, Type[] argTypes, List<Factory> chain, HashSet<Factory> valid)
        {
            if (factory.Delegate != null || (argTypes.Length == 0 && valid.Contains(factory)))
                return;
            if (chain.Contains(factory))
                throw new ContainerException("Recursive dependency detected: "
                    + string.Join(" -> ", chain.Select(f => f.ToString())) + " -> " + factory);

            chain.Add(factory);
            try
            {
                var type = factory.ImplementationType;
                var constructor = SelectConstructor(type, argTypes);
                var used = new bool[argTypes.Length];
                foreach (var parameter in constructor.GetParameters())
                {
                    var argIndex = FindArg(argTypes, used, parameter.ParameterType);
                    if (argIndex >= 0)
                    {
                        used[argIndex] = true;
                        continue;
                    }
                    if (parameter.HasDefaultValue && !CanResolve(parameter.ParameterType, null))
                        continue;
                    try
                    {
                        CheckService(parameter.ParameterType, chain, valid);
                    }
                    catch (ContainerException ex)
                    {
                        throw new ContainerException($"{ex.Message}\n  as parameter \"{parameter.Name}\" of {type}", ex);
                    }
                }
                if (argTypes.Length == 0)
                    valid.Add(factory);
            }
            finally
            {
                chain.RemoveAt(chain.Count - 1);
            }
        }

        private void CheckService(Type serviceType, List<Factory> chain, HashSet<Factory> valid)
        {
            var registration = FindRegistration(serviceType, null);
            if (registration != null)
            {
                CheckFactory(registration.Factory, Type.EmptyTypes, chain, valid);
                return;
            }
            if (IsContainerType(serviceType))
                return;

            var itemType = GetCollectionItemType(serviceType);
            if (itemType != null)
            {
                foreach (var item in FindAllRegistrations(itemType))
                    CheckFactory(item.Factory, Type.EmptyTypes, chain, valid);
                return;
            }

            var resultType = GetFuncOrLazyResult(serviceType);
            if (resultType == null)
                throw new ContainerException($"Unable to resolve {serviceType}: it is not registered.");
            var wrapped = FindRegistration(resultType, null);
            if (wrapped == null && (IsContainerType(resultType) || GetCollectionItemType(resultType) != null))
            {
                // A Func or Lazy of a collection (or of the container) resolves as that wrapper does.
                CheckService(resultType, new List<Factory>(), valid);
                return;
            }
            if (wrapped == null)
                throw new ContainerException($"Unable to resolve {serviceType}: {resultType} is not registered.");
            // Func and Lazy create on call: their result is checked as a dependency is, with the Func's
            // argument types available to its constructor, but a cycle through them is allowed.
            var argTypes = serviceType.GetGenericArguments();
            argTypes = serviceType.GetGenericTypeDefinition() == typeof(Lazy<>)
                ? Type.EmptyTypes
                : argTypes.Take(argTypes.Length - 1).ToArray();
            CheckFactory(wrapped.Factory, argTypes, new List<Factory>(), valid);
        }

        #endregion

        public void Dispose()
        {
            List<IDisposable> disposables;
            lock (_singletonLock)
            {
                if (_disposed)
                    return;
                _disposed = true;
                disposables = new List<IDisposable>(_disposableSingletons);
                _disposableSingletons.Clear();
            }
            // Last created first, so nothing is disposed before what depends on it.
            for (var i = disposables.Count - 1; i >= 0; i--)
                disposables[i].Dispose();
        }

        private sealed class Registration
        {
            public Registration(Type serviceType, object serviceKey, Factory factory, int order)
            {
                ServiceType = serviceType;
                ServiceKey = serviceKey;
                Factory = factory;
                Order = order;
            }

            public Type ServiceType { get; }
            public object ServiceKey { get; }
            public Factory Factory { get; }
            public int Order { get; }
        }

        private sealed class Factory
        {
            public Factory(Type implementationType, Func<IResolverContext, object> factoryDelegate, IReuse reuse)
            {
                ImplementationType = implementationType;
                Delegate = factoryDelegate;
                Reuse = reuse;
            }

            public Type ImplementationType { get; }
            public Func<IResolverContext, object> Delegate { get; }
            public IReuse Reuse { get; }
            public bool HasInstance { get; private set; }
            public object Instance { get; private set; }

            public void SetInstance(object instance)
            {
                Instance = instance;
                HasInstance = true;
            }

            public override string ToString() =>
                (Delegate != null ? "delegate for " : "") + ImplementationType.Name + " (" + Reuse + ")";
        }

        private sealed class FuncArgs
        {
            public FuncArgs(object[] values, Type[] types)
            {
                Values = values;
                Types = types;
            }

            public object[] Values { get; }
            public Type[] Types { get; }
        }
    }
}

// Stand-in for the DryIoc container (DryIoc is not served): registrations by service type
// (type, instance, delegate), transient or singleton reuse, weakly referenced instances,
// unregister, cache clearing and resolution with constructor and [Import] property injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DryIoc
{
    public interface IResolverContext
    {
        object Resolve(Type serviceType);
    }

    public interface IContainer : IResolverContext
    {
        void Register(Type serviceType, Type implementationType, IReuse reuse = null, IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed);
        void Register<TService, TImplementation>(IReuse reuse = null, IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed) where TImplementation : TService;
        void RegisterInstance<TService>(TService instance, IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed, Setup setup = null);
        void RegisterDelegate<TService>(Func<IResolverContext, TService> factoryDelegate, IReuse reuse = null, Setup setup = null, IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed);
        void RegisterMapping(Type serviceType, Type registeredServiceType);
        void Unregister<TService>();
        void ClearCache<TService>();
        bool IsRegistered(Type serviceType);
        IEnumerable<object> ResolveMany(Type serviceType);
        TService Resolve<TService>();
    }

    public enum IfAlreadyRegistered
    {
        AppendNotKeyed,
        Replace
    }

    public interface IReuse { }

    public static class Reuse
    {
        private sealed class ReuseKind : IReuse { }

        public static readonly IReuse Transient = new ReuseKind();
        public static readonly IReuse Singleton = new ReuseKind();
    }

    public class Setup
    {
        public static readonly Setup Default = new Setup(false, false);

        private Setup(bool asResolutionCall, bool weaklyReferenced)
        {
            AsResolutionCall = asResolutionCall;
            WeaklyReferenced = weaklyReferenced;
        }

        public bool AsResolutionCall { get; }
        // The container holds the instance weakly: once collected, the service resolves to null.
        public bool WeaklyReferenced { get; }

        public static Setup With(bool asResolutionCall = false, bool weaklyReferenced = false)
            => new Setup(asResolutionCall, weaklyReferenced);
    }

    public class ContainerException : InvalidOperationException
    {
        public ContainerException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>
    /// Unlike DryIoc's Container, this one is not disposable, so the singletons it makes are never
    /// disposed by it.
    /// </summary>
    public class Container : IContainer
    {
        private readonly Dictionary<Type, List<Factory>> _registry = new Dictionary<Type, List<Factory>>();
        private readonly object _lock = new object();

        private sealed class Factory
        {
            private readonly Func<Container, object> _create;
            private readonly bool _singleton;
            private readonly bool _weak;
            private object _value;
            private bool _hasValue;

            public Factory(Func<Container, object> create, bool singleton, bool weak)
            {
                _create = create;
                _singleton = singleton;
                _weak = weak;
            }

            public object Get(Container container)
            {
                if (!_singleton)
                    return _create(container);
                lock (this)
                {
                    if (_hasValue)
                    {
                        if (!_weak) return _value;
                        var target = ((WeakReference)_value).Target;
                        if (target != null) return target;
                    }
                    var made = _create(container);
                    _value = _weak ? new WeakReference(made) : made;
                    _hasValue = true;
                    return made;
                }
            }

            public void ClearCache()
            {
                lock (this)
                {
                    _value = null;
                    _hasValue = false;
                }
            }
        }

        public void Register(Type serviceType, Type implementationType, IReuse reuse = null, IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed)
        {
            if (!serviceType.IsAssignableFrom(implementationType))
                throw new ContainerException($"{implementationType} does not implement {serviceType}.");
            Add(serviceType, new Factory(c => c.Create(implementationType), reuse == Reuse.Singleton, false), ifAlreadyRegistered);
        }

        public void Register<TService, TImplementation>(IReuse reuse = null, IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed) where TImplementation : TService
            => Register(typeof(TService), typeof(TImplementation), reuse, ifAlreadyRegistered);

        public void RegisterInstance<TService>(TService instance, IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed, Setup setup = null)
        {
            var weak = (setup ?? Setup.Default).WeaklyReferenced;
            object held = weak ? new WeakReference(instance) : instance;
            Add(typeof(TService), new Factory(_ => weak ? ((WeakReference)held).Target : held, false, false), ifAlreadyRegistered);
        }

        public void RegisterDelegate<TService>(Func<IResolverContext, TService> factoryDelegate, IReuse reuse = null, Setup setup = null, IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed)
            => Add(typeof(TService), new Factory(c => factoryDelegate(c), reuse == Reuse.Singleton, (setup ?? Setup.Default).WeaklyReferenced), ifAlreadyRegistered);

        /// <summary>The service is resolved as the registered service it is mapped to (one instance for both when that is a singleton).</summary>
        public void RegisterMapping(Type serviceType, Type registeredServiceType)
            => Add(serviceType, new Factory(c => c.Resolve(registeredServiceType), false, false), IfAlreadyRegistered.AppendNotKeyed);

        public void Unregister<TService>()
        {
            lock (_lock)
                _registry.Remove(typeof(TService));
        }

        /// <summary>Drops the instances kept for the service, so the next resolution makes them anew.</summary>
        public void ClearCache<TService>()
        {
            foreach (var factory in Factories(typeof(TService)))
                factory.ClearCache();
        }

        public bool IsRegistered(Type serviceType) => Factories(serviceType).Length > 0;

        public TService Resolve<TService>() => (TService)Resolve(typeof(TService));

        public object Resolve(Type serviceType)
        {
            var factories = Factories(serviceType);
            if (factories.Length == 0)
                throw new ContainerException($"Unable to resolve {serviceType}: it is not registered.");
            if (factories.Length > 1)
                throw new ContainerException($"Expecting a single default registration of {serviceType} but found {factories.Length}.");
            return factories[0].Get(this);
        }

        /// <summary>
        /// The list is built at once, resolving every registration when called, whereas DryIoc by
        /// default hands back a lazy enumerable that resolves on enumeration.
        /// </summary>
        public IEnumerable<object> ResolveMany(Type serviceType) => Factories(serviceType).Select(f => f.Get(this)).ToList();

        private Factory[] Factories(Type serviceType)
        {
            lock (_lock)
                return _registry.TryGetValue(serviceType, out var list) ? list.ToArray() : new Factory[0];
        }

        private void Add(Type serviceType, Factory factory, IfAlreadyRegistered ifAlreadyRegistered)
        {
            lock (_lock)
            {
                if (!_registry.TryGetValue(serviceType, out var list) || ifAlreadyRegistered == IfAlreadyRegistered.Replace)
                    _registry[serviceType] = list = new List<Factory>();
                list.Add(factory);
            }
        }

        // Constructor injection, chosen as the attributed model chooses: the [ImportingConstructor] if any, else
        // the public parameterless one, else the public constructor with the most parameters; then properties
        // marked [Import] are filled.
        private object Create(Type implementationType)
        {
            var ctors = implementationType.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            var ctor = ctors.FirstOrDefault(c => HasAttribute(c, "ImportingConstructorAttribute"))
                       ?? ctors.FirstOrDefault(c => c.IsPublic && c.GetParameters().Length == 0)
                       ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                       ?? throw new ContainerException($"{implementationType} has no public constructor.");
            object instance;
            try
            {
                // No recursion check is made here, unlike DryIoc, which throws a
                // ContainerException when a dependency needs itself.
                instance = ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            }
            catch (TargetInvocationException e)
            {
                throw new ContainerException($"Unable to create {implementationType}.", e.InnerException);
            }
            foreach (var property in implementationType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                if (property.CanWrite && HasAttribute(property, "ImportAttribute"))
                    property.SetValue(instance, Resolve(property.PropertyType));
            return instance;
        }

        private static bool HasAttribute(MemberInfo member, string name)
            => member.GetCustomAttributes(true).Any(a => a.GetType().Name == name);
    }
}

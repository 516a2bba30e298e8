/*
 * Maps a pair of service type and optional key to a registration. A registration is either a given
 * instance, or a concrete type with a lifetime and extra constructor arguments. Every public
 * register and resolve call takes one lock. Resolving then recurses through TryResolve and
 * TryCreate for each constructor parameter while that lock is held. A Singleton registration keeps
 * the first object it builds on itself, while an Instance registration builds anew each time.
 * Resolve throws when nothing can be produced; GetService returns default instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanreFen.FennoVan.Core.InversionOfControl
{
    /// <summary>
    /// The container behind IFennoVanContainer and the Services locator. A registered type is
    /// built through its constructor with the most parameters that can all be resolved;
    /// injectionMembers, when given, are constructor arguments that take the place of resolved ones
    /// of their type. Singleton registrations build once, Instance registrations on every resolve.
    /// </summary>
    public class FennoVanContainer : IFennoVanContainer, IServiceProvider
    {
        /// <summary>
        /// A null key stands for the unkeyed registration; registering the same type and key again
        /// replaces the entry, dropping any singleton it had built.
        /// </summary>
        private readonly Dictionary<Tuple<Type, string>, Registration> _registrations = new Dictionary<Tuple<Type, string>, Registration>();
        /// <summary>
        /// Guards _registrations and the singleton instance stored on each registration.
        /// </summary>
        private readonly object _lock = new object();

        public IFennoVanContainer RegisterType<TFrom, TTo>(TypeLifeTime lifetime = TypeLifeTime.Singleton) where TTo : TFrom
            => RegisterType<TFrom, TTo>(null, lifetime);

        public IFennoVanContainer RegisterType<TFrom, TTo>(string key, TypeLifeTime lifetime = TypeLifeTime.Singleton) where TTo : TFrom
            => RegisterType<TFrom, TTo>(key, lifetime, new object[0]);

        public IFennoVanContainer RegisterType<TFrom, TTo>(TypeLifeTime lifetime = TypeLifeTime.Singleton, params object[] injectionMembers) where TTo : TFrom
            => RegisterType<TFrom, TTo>(null, lifetime, injectionMembers);

        public IFennoVanContainer RegisterType<TFrom, TTo>(string key, TypeLifeTime lifetime = TypeLifeTime.Singleton, params object[] injectionMembers) where TTo : TFrom
        {
            lock (_lock)
            {
                _registrations[Key(typeof(TFrom), key)] = new Registration(typeof(TTo), lifetime, injectionMembers ?? new object[0]);
            }
            return this;
        }

        public IFennoVanContainer RegisterInstance<TInterface>(TInterface instance) => RegisterInstance(null, instance);

        public IFennoVanContainer RegisterInstance<TInterface>(string key, TInterface instance)
        {
            lock (_lock)
            {
                // A registered instance, even null, is returned as is by every resolve of this
                // type and key.
                _registrations[Key(typeof(TInterface), key)] = new Registration(instance);
            }
            return this;
        }

        public TFrom Resolve<TFrom>() => (TFrom)Resolve(typeof(TFrom));

        public TFrom Resolve<TFrom>(string key) => (TFrom)Resolve(typeof(TFrom), key);

        public object Resolve(Type type) => Resolve(type, null);

        public object Resolve(Type type, string name)
        {
            lock (_lock)
            {
                if (TryResolve(type, name, out var result)) return result;
            }
            // Thrown after the lock is released; the key appears in the message only for keyed
            // lookups.
            throw new InvalidOperationException($"No registration for {type.FullName}{(name == null ? "" : " with key " + name)}.");
        }

        public T GetService<T>() => GetService<T>(null);

        /// <summary>Like Resolve, but gives default(T) when nothing is registered.</summary>
        public T GetService<T>(string key)
        {
            lock (_lock)
            {
                return TryResolve(typeof(T), key, out var result) ? (T)result : default(T);
            }
        }

        private bool TryResolve(Type type, string name, out object result)
        {
            result = null;
            if (!_registrations.TryGetValue(Key(type, name), out var registration))
            {
                // An unregistered concrete class is built directly (unkeyed lookups only).
                if (name != null || type.IsAbstract || type.IsInterface || type.IsPrimitive || type == typeof(string)) return false;
                // This registration is not stored, so an unregistered class is built anew on every
                // resolve.
                registration = new Registration(type, TypeLifeTime.Instance, new object[0]);
            }
            if (registration.HasInstance)
            {
                result = registration.Instance;
                return true;
            }
            if (!TryCreate(registration, out result)) return false;
            // The object is stored on the registration held in the dictionary, so later resolves
            // take the HasInstance path.
            if (registration.LifeTime == TypeLifeTime.Singleton) registration.SetInstance(result);
            return true;
        }

        private bool TryCreate(Registration registration, out object result)
        {
            result = null;
            // Only public constructors are tried, largest parameter count first. The first one
            // whose parameters can all be filled wins, so an unresolvable dependency makes the
            // container fall back to a shorter constructor.
            foreach (var ctor in registration.Type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                var args = new object[parameters.Length];
                // A fresh copy per constructor lets each injection member fill at most one
                // parameter of this constructor.
                var supplied = registration.InjectionMembers.ToList();
                bool ok = true;
                for (int i = 0; i < parameters.Length && ok; i++)
                {
                    // A member goes to the first parameter whose type accepts it, by runtime type
                    // rather than position. Example: members { "a", 5 } with a constructor (string
                    // s, int n) give s = "a" and n = 5.
                    var given = supplied.FirstOrDefault(m => m != null && parameters[i].ParameterType.IsInstanceOfType(m));
                    if (given != null)
                    {
                        args[i] = given;
                        supplied.Remove(given);
                    }
                    else if (!TryResolve(parameters[i].ParameterType, null, out args[i]))
                    {
                        // An optional parameter whose type cannot be resolved gets its declared
                        // default instead of ruling out the constructor.
                        if (parameters[i].HasDefaultValue) args[i] = parameters[i].DefaultValue;
                        else ok = false;
                    }
                }
                if (!ok) continue;
                try
                {
                    result = ctor.Invoke(args);
                }
                catch (TargetInvocationException e)
                {
                    // Unwraps the reflection wrapper so callers see the exception the constructor
                    // itself threw.
                    throw e.InnerException ?? e;
                }
                return true;
            }
            // No constructor could be filled, so Resolve throws and GetService gives default.
            return false;
        }

        private static Tuple<Type, string> Key(Type type, string key) => Tuple.Create(type, key);

        private sealed class Registration
        {
            public Registration(Type type, TypeLifeTime lifeTime, object[] injectionMembers)
            {
                Type = type;
                LifeTime = lifeTime;
                InjectionMembers = injectionMembers;
            }

            public Registration(object instance)
            {
                SetInstance(instance);
                InjectionMembers = new object[0];
            }

            public Type Type { get; }
            public TypeLifeTime LifeTime { get; }
            public object[] InjectionMembers { get; }
            public bool HasInstance { get; private set; }
            public object Instance { get; private set; }

            public void SetInstance(object instance)
            {
                Instance = instance;
                HasInstance = true;
            }
        }
    }
}

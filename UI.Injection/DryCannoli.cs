using CommonServiceLocator;
using DryIoc;

namespace UI.Injection
{
    /// <summary>
    /// Holds the DryIoc container behind <see cref="IoC"/>; code that must change registrations while the
    /// application runs (the active facade, the script runner) goes through <see cref="DryContainer"/>.
    /// </summary>
    public static class DryCannoli
    {
        public static IContainer DryContainer { get; private set; }

        /// <summary>
        /// Makes the container, registers it as <see cref="IServiceLocator"/> and makes it <see cref="IoC.Current"/>.
        /// </summary>
        public static IoC Start()
        {
            var container = new Container();
            var locator = new DryServiceLocator(container);
            container.RegisterInstance<IContainer>(container);
            container.RegisterInstance<IServiceLocator>(locator);
            DryContainer = container;
            return IoC.Current = new IoC(locator);
        }

        /// <summary>An unregistered service resolves to null, which the callers check for.</summary>
        private sealed class DryServiceLocator : ServiceLocatorImplBase
        {
            private readonly IContainer _container;

            public DryServiceLocator(IContainer container) => _container = container;

            protected override object DoGetInstance(System.Type serviceType, string key)
                => _container.IsRegistered(serviceType) ? _container.Resolve(serviceType) : null;

            protected override System.Collections.Generic.IEnumerable<object> DoGetAllInstances(System.Type serviceType)
                => _container.ResolveMany(serviceType);
        }
    }
}

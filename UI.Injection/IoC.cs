using System;
using CommonServiceLocator;

namespace UI.Injection
{
    /// <summary>
    /// The application's service locator. <see cref="Current"/> stays null until the start makes the
    /// container (<see cref="DryCannoli.Start"/>), so code run without the application (unit tests)
    /// can tell that no services are there.
    /// </summary>
    public class IoC
    {
        public IoC(IServiceLocator container)
        {
            Container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public static IoC Current { get; internal set; }

        public IServiceLocator Container { get; }

        /// <summary>The registered service, or null when there is no container or no registration.</summary>
        public static T GetInstance<T>() => Current == null ? default : Current.Container.GetInstance<T>();
    }
}

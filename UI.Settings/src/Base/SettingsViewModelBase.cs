using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Events;
using UI.Injection;

namespace UI.Settings.Base
{
    /// <summary>
    /// Base of every settings class: change notification, values kept by property name
    /// (Get/Set) or in the caller's own field (SetProperty), and the application's event aggregator.
    /// </summary>
    public abstract class SettingsViewModelBase : INotifyPropertyChanged
    {
        private static IEventAggregator _localAggregator;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The application's aggregator; before the container is up (or without one, as in tests) a
        /// process-wide one of its own, so settings can be made and changed anywhere.
        /// </summary>
        public static IEventAggregator Aggregator
            => IoC.GetInstance<IEventAggregator>() ?? _localAggregator ?? (_localAggregator = new EventAggregator());

        protected T Get<T>([CallerMemberName] string propertyName = null)
        {
            lock (_values)
                return _values.TryGetValue(propertyName, out var value) && value is T typed ? typed : default;
        }

        /// <summary>Stores the value; true (and PropertyChanged) only when it differs from what Get gave.</summary>
        protected bool Set<T>(T value, [CallerMemberName] string propertyName = null)
        {
            lock (_values)
            {
                var current = _values.TryGetValue(propertyName, out var old) && old is T typed ? typed : default;
                if (EqualityComparer<T>.Default.Equals(current, value))
                    return false;
                _values[propertyName] = value;
            }
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

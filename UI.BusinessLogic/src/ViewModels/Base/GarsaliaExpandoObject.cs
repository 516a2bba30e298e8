/*
 * Stores named values in a private dictionary and exposes them three ways: as dynamic members,
 * through the string indexer, and through the IDictionary members. Every write (a dynamic member
 * set, the indexer setter, or either Add overload) goes through the indexer setter, which is the
 * one place PropertyChanged is raised. Reads, Remove and Clear raise nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;

namespace UI.BusinessLogic.ViewModels.Base
{
    /// <summary>
    /// A bag of named values that can be read and set as members (dynamic) or by name, and that
    /// raises PropertyChanged with the name whenever a value is set (the expando proxies of ClrExtensions).
    /// </summary>
    public class GarsaliaExpandoObject : DynamicObject, IDictionary<string, object>, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds every value; the dynamic members and the IDictionary members all read and write
        /// this one dictionary.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public object this[string key]
        {
            // A key that is absent throws KeyNotFoundException, unlike TryGetValue.
            get => _values[key];
            // Raises PropertyChanged on every set, even when the stored value is unchanged. A key
            // that is not yet present is added.
            set
            {
                _values[key] = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(key));
            }
        }

        /// <summary>
        /// Reading an unknown member name returns false, so the dynamic binder fails the read
        /// instead of yielding null.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result) => _values.TryGetValue(binder.Name, out result);

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Goes through the indexer so that a dynamic member set also notifies listeners.
            this[binder.Name] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames() => _values.Keys;

        public ICollection<string> Keys => _values.Keys;
        public ICollection<object> Values => _values.Values;
        public int Count => _values.Count;
        public bool IsReadOnly => false;
        /// <summary>
        /// Adding a key that already exists replaces its value and raises PropertyChanged, rather
        /// than throwing.
        /// </summary>
        public void Add(string key, object value) => this[key] = value;
        public void Add(KeyValuePair<string, object> item) => this[item.Key] = item.Value;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_values).Contains(item);
        public bool TryGetValue(string key, out object value) => _values.TryGetValue(key, out value);
        /// <summary>
        /// Removing a value raises no PropertyChanged; Clear behaves the same way.
        /// </summary>
        public bool Remove(string key) => _values.Remove(key);
        public bool Remove(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_values).Remove(item);
        public void Clear() => _values.Clear();
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)_values).CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _values.GetEnumerator();
    }
}

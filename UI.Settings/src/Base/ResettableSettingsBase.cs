using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UI.Settings.Base
{
    /// <summary>
    /// Settings that an options dialog can roll back: ResetInitialState takes the current values as the
    /// point to return to, OnCancel puts back every property that has changed since, through its setter.
    /// </summary>
    public abstract class ResettableSettingsBase : SettingsViewModelBase
    {
        private Dictionary<PropertyInfo, object> _initialState;

        private IEnumerable<PropertyInfo> StateProperties
            => GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.CanRead && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0);

        public void ResetInitialState()
        {
            _initialState = StateProperties.ToDictionary(p => p, p => p.GetValue(this));
        }

        public void OnCancel()
        {
            if (_initialState == null)
                return;
            foreach (var entry in _initialState)
                if (!Equals(entry.Key.GetValue(this), entry.Value))
                    entry.Key.SetValue(this, entry.Value);
        }
    }
}

using System;
using System.Reflection;
using UI.BusinessLogic.Helpers;

namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// Extended info for field
    /// </summary>
    public class FieldInfoEx : IPropFieldEx
    {
        #region Properties

        /// <summary>
        /// Value
        /// </summary>
        public FieldInfo Value { get; }

        #endregion Properties

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="field"></param>
        public FieldInfoEx(FieldInfo field)
        {
            Value = field;
        }

        #region IPropFieldEx Methods

        /// <summary>
        /// See <see cref="IPropFieldEx"/>
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="value"></param>
        /// <param name="safelySet"></param>
        public void SetValue(object instance, object value, bool safelySet = true)
        {
            // Passing safelySet as false skips this guard and writes straight through reflection,
            // so a readonly field can still be changed after construction.
            if (safelySet && Value.IsInitOnly)
            {
                throw new InvalidOperationException("Attempting to set value on a readonly field. " + Value.Name + " is readonly!");
            }
            // For a struct instance this writes to a boxed copy, so the caller's original value
            // stays unchanged.
            Value.SetValue(instance, value);
        }

        /// <summary>
        /// See <see cref="IPropFieldEx"/>
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public object GetValue(object instance)
        {
            return Value.GetValue(instance);
        }

        /// <summary>
        /// See <see cref="IPropFieldEx"/>
        /// </summary>
        public bool IsValueType => Value.FieldType.IsValueType;

        /// <summary>
        /// See <see cref="IPropFieldEx"/>
        /// </summary>
        public string Name => Value.Name;

        /// <summary>
        /// See <see cref="IPropFieldEx"/>
        /// </summary>
        /// <returns></returns>
        public bool TypeCheck(Type type)
        {
            return Value.FieldType == type;
        }


        /// <summary>
        /// See <see cref="IPropFieldEx"/>
        /// Checks to make sure { Field || Property } match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (obj is not FieldInfoEx other) return false;
            // Two wrappers are equal only when they wrap the same FieldInfo, so the same field
            // reached through two different wrappers still compares equal.
            return this.Value == other.Value;
        }

        /// <summary>
        /// See <see cref="IPropFieldEx"/>
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes the wrapped FieldInfo to match Equals, which keeps wrappers usable as
            // dictionary and set keys.
            return (Value.GetHashCode());
        }

        #endregion IPropFieldEx Methods
    }
}

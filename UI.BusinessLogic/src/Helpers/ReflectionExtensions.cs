using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UI.BusinessLogic.Helpers
{
    public static class ReflectionExtensions
    {
        #region Methods

        /// <summary>
        /// Finds the property or field with the given name on the object.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static IPropFieldEx GetPropOrField(this object instance, string name)
        {
            // try properties first
            PropertyInfo prop = instance.GetProperties().FirstOrDefault(p => p.Name == name);
            // Properties are searched first, so a property hides a field of the same name.
            if (prop != null)
                return new PropertyInfoEx(prop);

            // if prop fails, we try field
            FieldInfo field = instance.GetFields().FirstOrDefault(p => p.Name == name);
            if (field != null)
                return new FieldInfoEx(field);

            // An unknown name throws instead of returning null, so callers never have to handle a
            // missing result.
            throw new ArgumentOutOfRangeException("Could not find prop/field for " + name + " in " + instance.GetType().Name);
        }

        /// <summary>
        /// Gets all the props and fields off the object.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static List<IPropFieldEx> GetPropsAndFields(this object instance)
        {
            List<IPropFieldEx> result = new();

            // Properties come first in the list, then fields, following the same order
            // GetPropOrField uses for lookup.
            result.AddRange(instance.GetProperties().Select((PropertyInfo t) => new PropertyInfoEx(t)));
            result.AddRange(instance.GetFields().Select((FieldInfo t) => new FieldInfoEx(t)));

            return result;
        }

        public static object FindValue(this object instance, string name)
        {
            // Throws ArgumentOutOfRangeException when the name matches neither a property nor a
            // field.
            return GetPropOrField(instance, name).GetValue(instance);
        }
        #endregion Methods
    }
}

/*
 * Reads a named property from a set of heterogeneous data objects by reflection, for use by merged
 * display values. The property is matched by name and type on each object's runtime type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARSALIA.Logging;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Managers;
using UI.Settings;

namespace UI.BusinessLogic.DisplayProperties
{
    public static class MultiValueHelper
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MultiValueHelper");

        public static IEnumerable<TValueType> GetValues<TValueType>(this IMultiValue value, IEnumerable<object> data, PropertyInfo prop) where TValueType : class
        {
            // The query is deferred, so each enumeration of the returned sequence repeats the
            // reflective lookup. Objects whose property is missing, or not a TValueType, are
            // skipped.
            var properties = data.Select(d => new { Data = d, Prop = GetPropertyValue(prop, d) as TValueType }).Where(a => a.Prop != null).Select(a => a.Prop);
            if (!properties.Any())
            {
                // Objects with no usable property are logged as an error, but an empty sequence is
                // still returned.
                logger.Error("For objects '" + string.Join(", ", data.Select(d => d?.GetType().Name)) + "', all values are null for property '" + prop.Name + "'");
            }

            return properties;
        }

        public static object GetPropertyValue(PropertyInfo propSource, object dataSource)
        {
            var dataSourceProperties = ReflectionHelper.GetProperties(dataSource.GetType());
            // Both the name and the exact property type must match. A same-named property of
            // another type yields null.
            var prop = dataSourceProperties.FirstOrDefault(p => p.Name == propSource.Name && p.PropertyType == propSource.PropertyType);
            return prop?.GetValue(dataSource);
        }

        public static TType GetPropertyValue<TType>(this IMultiValue source, PropertyInfo prop, object dataSource) where TType : class
        {
            // Returns null when the property is absent or its value is not a TType.
            return GetPropertyValue(prop, dataSource) as TType;
        }
    }
}

/*
 * Caches reflection lookups and indexes the types of loaded assemblies whose names contain
 * GARSALIA. or UI. so they can be found by simple name. Property, field and method lists are
 * cached per type in locked dictionaries. The type index, its last-segment index and the
 * view-model and view subsets are each built lazily on first use and then reused. PropertyInfoEx
 * wraps a PropertyInfo for setting values with a writability check and compares equal by the
 * wrapped property.
 */
using GARSALIA.Core;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.BusinessLogic.Helpers
{
    public static class ReflectionHelper
    {
        static Dictionary<string, Type>? _vmbTypes = null;
        static Dictionary<string, Type>? _viewTypes = null;
        static List<Assembly>? _garsaliaAssemblies;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ReflectionHelper");

        static Dictionary<string, Type>? _garsaliaTypes = null;
        

        /// <summary>
        /// Snapshot taken on first access: assemblies loaded into the domain afterwards are not
        /// scanned. The match is a substring test on the assembly's simple name.
        /// </summary>
        static List<Assembly> GarsaliaAssemblies => _garsaliaAssemblies ??
                                               (_garsaliaAssemblies =
                                                   AppDomain.CurrentDomain.GetAssemblies().Select(a => new { a, name = a.GetName().Name })
                                                       .Where(a => a.name.Contains("GARSALIA.") || a.name.Contains("UI."))
                                                       .Select(a => a.a).ToList());

        /// <summary>
        /// Keyed by the exact type; each entry is filled once and then the same list instance is
        /// returned to every caller.
        /// </summary>
        private static readonly GarsaliaThreadSafeDictionary<Type, List<PropertyInfo>> PropertyCache = new GarsaliaThreadSafeDictionary<Type, List<PropertyInfo>>();
        private static readonly GarsaliaThreadSafeDictionary<Type, List<FieldInfo>> FieldCache = new GarsaliaThreadSafeDictionary<Type, List<FieldInfo>>();
        private static readonly GarsaliaThreadSafeDictionary<Type, List<MethodInfo>> MethodCache = new GarsaliaThreadSafeDictionary<Type, List<MethodInfo>>();


        /// <summary>
        /// When the reference is null, the static type argument is used instead, so a null typed as
        /// a base class reports the base class's properties, not a derived class's.
        /// </summary>
        public static List<PropertyInfo> GetProperties<TType>( this TType instance ) where TType : class
        {
            if (instance == null)
                return GetProperties(typeof ( TType ));

            return GetProperties(instance.GetType());
        }

        public static List<FieldInfo> GetFields<TType>( this TType instance) where TType : class
        {
            if (instance == null)
                return GetFields(typeof(TType));

            return GetFields(instance.GetType());
        }

        public static List<MethodInfo> GetMethods<TType>( this TType instance) where TType : class
        {
            if (instance == null)
                return GetMethods(typeof(TType));

            return GetMethods(instance.GetType());
        }

        public static List<PropertyInfo> GetProperties<TType>() where TType : class
        {
            return GetProperties(typeof (TType));
        }

        public static List<FieldInfo> GetFields<TType>() where TType : class
        {
            return GetFields(typeof (TType));
        }


        /// <summary>
        /// The lock makes the contains-check and the add one step, so concurrent first calls for a
        /// type build the list once. Public and non-public instance properties are kept, minus any
        /// declared on GarsaliaExpandoObject.
        /// </summary>
        public static List<PropertyInfo> GetProperties(Type type)
        {
            lock (PropertyCache)
            {
                if (!PropertyCache.ContainsKey(type))
                {
                    var props = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(prop => prop.DeclaringType != typeof (GarsaliaExpandoObject)).ToList();
                    PropertyCache.Add(type, props);
                }

                return PropertyCache[type];
            }
        }

        public static List<MethodInfo> GetMethods(Type type)
        {
            lock (MethodCache)
            {
                if (!MethodCache.ContainsKey(type))
                {
                    // Only public instance methods are listed, inherited ones included; the Select
                    // is an identity projection.
                    var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Select( prop => prop).ToList();
                    MethodCache.Add(type, methods);
                }

                return MethodCache[type];
            }
        }

        public static List<FieldInfo> GetFields(Type type)
        {
            lock (FieldCache)
            {
                if (!FieldCache.ContainsKey(type))
                {
                    // GetAllFields also supplies private fields of base classes, which a single
                    // GetFields call on the derived type would omit.
                    var fields = GetAllFields(type).Where(field => field.DeclaringType != typeof (GarsaliaExpandoObject)).ToList();
                    FieldCache.Add(type, fields);
                }

                return FieldCache[type];
            }
        }

        /// <summary>
        /// Recurses up BaseType with DeclaredOnly, so each level contributes its own fields exactly
        /// once; the chain ends at object or at a null base, as for interfaces.
        /// </summary>
        public static IEnumerable<FieldInfo> GetAllFields(this Type t)
        {
            if (t == null || t == typeof(Object))
                return Enumerable.Empty<FieldInfo>();

            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            return t.GetFields(flags).Concat(t.BaseType.GetAllFields());
        }

        /// <summary>
        /// _vmbTypes is assigned before the loop, so if enumeration throws, the error is logged and
        /// the partly filled dictionary stays cached for later calls.
        /// </summary>
        public static Dictionary<string, Type> GetAllViewModelBaseTypes()
        {
            if (_vmbTypes == null)
            {
                try
                {
                    var train = typeof(ViewModelBase);
                    _vmbTypes = new Dictionary<string, Type>();
                    foreach (var item in GarsaliaTypes)
                        if (train.IsAssignableFrom(item.Value))
                            _vmbTypes.Add(item.Key, item.Value);
                   
                }
                catch (Exception e)
                {
                    logger.Fatal("Unable to get all the types", e);
                }
            }

            return _vmbTypes;
        }

        /// <summary>
        /// Attempts to find a reference to a type given its partial name.
        /// </summary>
        /// <param name="name">
        /// Partial name of a Type. For example "Thing" should locate "GARSALIA.Data.Framework.Thing"
        /// </param>
        /// <returns>
        /// Reference to a type with a partial name matching what was passed in.
        /// </returns>
        /// <remarks>
        /// If name is a partial name and there are multiple types with the same partial name,
        /// the type that is returned COULD be for the incorrect type! It should ideally be used
        /// when the name is the "fully qualified" type name.
        /// </remarks>
        public static Type? FindType(string name)
        {
            // Keys are Type.Name values, so a simple name matches directly. Otherwise the text
            // after the last dot is tried: "GARSALIA.Data.Framework.Thing" falls back to "Thing".
            if (GarsaliaTypes.TryGetValue(name, out var type))
            {
                return type;
            }

            var slimName = name.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Last();
            GarsaliaSlimTypeNames.TryGetValue(slimName, out var typeFound);
            return typeFound;
        }

        public static Dictionary<string, Type> GetAllViewTypes()
        {
            if (_viewTypes == null)
            {
                try
                {
                    _viewTypes = new Dictionary<string, Type>();
                    // Matches any indexed type whose simple name ends in View, ignoring case.
                    foreach (var item in GarsaliaTypes)
                        if (item.Value.Name.EndsWith("View", StringComparison.InvariantCultureIgnoreCase))
                            _viewTypes.Add(item.Key, item.Value);
                }
                catch (Exception e)
                {
                    logger.Fatal("Unable to get all the types", e);
                }
            }

            return _viewTypes;
        }

        static Dictionary<string, Type> GarsaliaTypes
        {
            get
            {
                // Built once. Assemblies are scanned in load order and the first type seen with a
                // given simple name wins, so later types sharing that name are left out of both
                // indexes.
                if (_garsaliaTypes == null)
                {
                    var types = new Dictionary<string, Type>();
                    var slimTypeNames = new Dictionary<string, Type>();
                    foreach (var assembly in GarsaliaAssemblies)
                    {
                        foreach (var type in assembly.GetTypes())
                        {
                            if (!types.ContainsKey(type.Name))
                            {
                                types.Add(type.Name, type);
                                slimTypeNames.Add(type.Name.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Last(), type);
                            }
                        }
                    }
                    // The slim-name index is filled only here, which is why FindType touches
                    // GarsaliaTypes before reading it.
                    GarsaliaSlimTypeNames = slimTypeNames;
                    _garsaliaTypes = types;
                }

                return _garsaliaTypes;
            }
        }

        private static Dictionary<string, Type> GarsaliaSlimTypeNames { get; set; }

        /// <summary>
        /// Returns the first indexed type, other than baseType itself, that baseType is assignable
        /// from, in dictionary enumeration order; returns null if none matches.
        /// </summary>
        public static Type GetAssignableType(Type baseType)
        {
            return GarsaliaTypes.Values.FirstOrDefault(t => t != baseType && baseType.IsAssignableFrom(t));
        }


        /// <summary>
        /// Looks up a view by simple type name, building the view index on first use; an unknown
        /// name yields null.
        /// </summary>
        public static Type GetView(string viewName)
        {
            if (_viewTypes == null)
                GetAllViewTypes();

            if (!_viewTypes.ContainsKey(viewName))
                return null;

            return _viewTypes[viewName];
        }
    }



    /// <summary>
    /// A property wrapper object to allow access to property values in a case 
    /// insensitive manner and faster access to property getting and setting.
    /// </summary>
    public class PropertyInfoEx : IPropFieldEx
    {
        public PropertyInfo Value { get; }

        public PropertyInfoEx(PropertyInfo property )
        {
            Value = property;
        }

        /// <summary>
        /// With safelySet, a property whose CanWrite is false is rejected before reflection is
        /// called; with it off, PropertyInfo.SetValue handles the attempt itself.
        /// </summary>
        public void SetValue(object instance, object value, bool safelySet = true)
        {
            if ( safelySet && !Value.CanWrite )
                throw new InvalidOperationException("Attempted to set value on private setter. CanWrite=false for " + Value.Name);

            Value.SetValue(instance, value);
        }

        public object GetValue(object instance)
        {
            return Value.GetValue(instance);
        }

        public bool IsValueType => Value.PropertyType.IsValueType;

        public string Name => Value.Name;

        public bool TypeCheck(Type type)
        {
            return Value.PropertyType == type;
        }

        /// <summary>
        /// Two wrappers are equal when they wrap the same PropertyInfo, and GetHashCode matches
        /// that, so wrappers work as set members or dictionary keys.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (!(obj is PropertyInfoEx otherProp))
                return false;

            return Value == otherProp.Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}

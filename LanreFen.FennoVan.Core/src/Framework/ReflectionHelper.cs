using System;
using System.Reflection;

namespace LanreFen.FennoVan.Core.Framework
{
    /// <summary>
    /// Finds fields and constructors, public or not, including those declared on base classes.
    /// </summary>
    public static class ReflectionHelper
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The instance field fieldName of obj's type or a base type; null if there is none.</summary>
        public static FieldInfo GetField(object obj, string fieldName)
        {
            for (var type = obj.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(fieldName, Instance | BindingFlags.DeclaredOnly);
                if (field != null) return field;
            }
            return null;
        }

        /// <summary>The instance constructor of type taking exactly parameterTypes.</summary>
        public static bool TryGetConstructor(Type type, out ConstructorInfo constructor, params Type[] parameterTypes)
        {
            constructor = type.GetConstructor(Instance, null, parameterTypes, null);
            return constructor != null;
        }
    }
}

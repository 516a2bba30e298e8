/*
 * Builds a two-way map between local model types and storage types from TypeMappingAttribute
 * markers in one assembly, then answers lookups in either direction. The Try methods match the
 * exact type only. The Recursive methods walk up BaseType until a mapped ancestor is found or
 * object is reached, so a derived type with no mapping of its own resolves through its nearest
 * mapped base.
 */
using LanreFen.FennoVan.Core.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanreFen.FennoVan.Core.Conversion
{
    public class TypeMapper
    {
        /// <summary>
        /// Both dictionaries are filled together and never changed after construction, so each is
        /// the inverse of the other.
        /// </summary>
        private readonly Dictionary<Type, Type> _localTypeToStorageType = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, Type> _storageTypeToLocalType = new Dictionary<Type, Type>();

        public TypeMapper(Assembly localTypeAssembly)
        {
            var domainModelTypes = localTypeAssembly.GetTypes()
                                                    .Where(type => Attribute.IsDefined(type, typeof(TypeMappingAttribute)))
                                                    .ToList();

            foreach (var type in domainModelTypes)
            {
                // Skips a type whose attribute lookup yields nothing of the expected type.
                if (!(Attribute.GetCustomAttribute(type, typeof(TypeMappingAttribute)) is TypeMappingAttribute attr))
                {
                    continue;
                }

                var storageType = attr.StorageType;
                // Dictionary.Add throws ArgumentException on a repeated key, so two local types
                // naming the same storage type make the constructor fail.
                _localTypeToStorageType.Add(type, storageType);
                _storageTypeToLocalType.Add(storageType, type);
            }
        }

        public bool CanConvertRecursive(Type storageType)
        {
            if (storageType == typeof(object)) return false;

            if (_storageTypeToLocalType.ContainsKey(storageType))
            {
                return true;
            }

            // Example: with Base mapped and Derived : Base unmapped, Derived fails the lookup, the
            // call repeats on Base, and it returns true.
            return CanConvertRecursive(storageType.BaseType);
        }

        public bool TryGetLocalModelType(Type storageType, out Type localType)
        {
            return _storageTypeToLocalType.TryGetValue(storageType, out localType);
        }

        public bool RecursiveGetLocalModelType(Type storageType, out Type localType)
        {
            localType = null;
            // object itself is never treated as mapped, which also ends the recursion for class
            // hierarchies.
            if (storageType == typeof(object)) return false;

            if (_storageTypeToLocalType.TryGetValue(storageType, out localType))
            {
                return true;
            }

            return RecursiveGetLocalModelType(storageType.BaseType, out localType);
        }

        public bool TryGetStorageType(Type localType, out Type storageType)
        {
            return _localTypeToStorageType.TryGetValue(localType, out storageType);
        }

        public bool RecursiveGetStorageType(Type localType, out Type storageType)
        {
            storageType = null;
            if (localType == typeof(object)) return false;

            if (_localTypeToStorageType.TryGetValue(localType, out storageType))
            {
                return true;
            }

            return RecursiveGetStorageType(localType.BaseType, out storageType);
        }
    }
}

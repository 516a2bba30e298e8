/*
 * Marks a class with a storage Type that is passed once to the constructor and exposed read-only
 * afterwards.
 */
using System;

namespace LanreFen.FennoVan.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TypeMappingAttribute : Attribute
    {
        public TypeMappingAttribute(Type storageType)
        {
            StorageType = storageType;
        }

        public Type StorageType { get; }
    }
}

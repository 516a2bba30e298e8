using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace GARSALIA.Core
{
    /// <summary>Writes an object graph to a stream and reads it back.</summary>
    public interface ISerializer
    {
        void Serialize(Stream stream, object graph);

        TType Deserialize<TType>(Stream stream) where TType : class;
    }

    /// <summary>
    /// Surrogate selector handed to the binary formatters; it holds no surrogates of its own, so
    /// every type serializes as it declares.
    /// </summary>
    public class SurrogateSelectorBase : SurrogateSelector
    {
    }

    /// <summary>ISerializer on the BinaryFormatter.</summary>
    public class BinarySerializer : ISerializer
    {
        public virtual void Serialize(Stream stream, object graph)
        {
            new BinaryFormatter { SurrogateSelector = new SurrogateSelectorBase() }.Serialize(stream, graph);
        }

        public virtual TType Deserialize<TType>(Stream stream) where TType : class
        {
            return new BinaryFormatter { SurrogateSelector = new SurrogateSelectorBase() }.Deserialize(stream) as TType;
        }
    }

    /// <summary>
    /// Resolves the types named in a binary stream: first the renames a subclass maps
    /// (MapSpecificTypes), then the recorded assembly and type name, then the type finder given
    /// (for types that moved to another assembly or namespace).
    /// </summary>
    public class DeserializationBinder : SerializationBinder
    {
        private readonly Func<string, Type> _findType;

        public DeserializationBinder(Func<string, Type> findTypeFunc)
        {
            _findType = findTypeFunc;
        }

        /// <summary>A type for a name that was renamed since files were written; null when not mapped.</summary>
        protected virtual Type MapSpecificTypes(string assemblyName, string typeName) => null;

        public override Type BindToType(string assemblyName, string typeName)
        {
            var mapped = MapSpecificTypes(assemblyName, typeName);
            if (mapped != null)
            {
                return mapped;
            }

            var type = Type.GetType($"{typeName}, {assemblyName}", false);
            if (type != null)
            {
                return type;
            }

            var shortAssemblyName = new AssemblyName(assemblyName).Name;
            type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetName().Name == shortAssemblyName)
                .Select(a => a.GetType(typeName, false))
                .FirstOrDefault(t => t != null);
            return type ?? _findType?.Invoke(typeName);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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

    /// <summary>ISerializer on the BinaryFormatter; it reads only the types DeserializationBinder admits.</summary>
    public class BinarySerializer : ISerializer
    {
        public virtual void Serialize(Stream stream, object graph)
        {
            new BinaryFormatter { SurrogateSelector = new SurrogateSelectorBase() }.Serialize(stream, graph);
        }

        public virtual TType Deserialize<TType>(Stream stream) where TType : class
        {
            return new BinaryFormatter { SurrogateSelector = new SurrogateSelectorBase(), Binder = new DeserializationBinder(null) }.Deserialize(stream) as TType;
        }
    }

    /// <summary>
    /// Resolves the types named in a binary stream: first the renames a subclass maps
    /// (MapSpecificTypes), then the recorded assembly and type name, then the type finder given
    /// (for types that moved to another assembly or namespace). Only the types the program saves are
    /// admitted: its own (GARSALIA.*, UI.*) types, enums, primitives and the plain framework values,
    /// embedded files, Type values and collections they keep, with the default comparers of their
    /// dictionaries and sets (DayOfWeek stands for any enum key); any other type, or one not found,
    /// is refused.
    /// </summary>
    public class DeserializationBinder : SerializationBinder
    {
        private static readonly HashSet<Type> FrameworkTypes = new HashSet<Type>
        {
            typeof(object), typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(Guid), typeof(Nullable<>),
            typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), typeof(HashSet<>), typeof(System.Drawing.Color),
            typeof(ObservableCollection<>), typeof(ObservableCollection<>).GetNestedType("SimpleMonitor", BindingFlags.NonPublic),
            typeof(ValueTuple<,,>), typeof(MemoryStream), typeof(Type), typeof(object).Assembly.GetType("System.UnitySerializationHolder"),
            EqualityComparer<string>.Default.GetType().GetGenericTypeDefinition(),
            EqualityComparer<object>.Default.GetType().GetGenericTypeDefinition(),
            EqualityComparer<DayOfWeek>.Default.GetType().GetGenericTypeDefinition()
        };

        private readonly Func<string, Type> _findType;

        public DeserializationBinder(Func<string, Type> findTypeFunc)
        {
            _findType = findTypeFunc;
        }

        /// <summary>A type for a name that was renamed since files were written; null when not mapped.</summary>
        protected virtual Type MapSpecificTypes(string assemblyName, string typeName) => null;

        private static Type Admitted(Type type, string assemblyName, string typeName)
        {
            if (type == null || !IsSavedType(type))
            {
                throw new SerializationException("Type " + typeName + ", " + assemblyName + " is not one the program saves");
            }

            return type;
        }

        public static bool IsSavedType(Type type)
        {
            if (type.HasElementType)
            {
                return IsSavedType(type.GetElementType());
            }

            var assemblyName = type.Assembly.GetName().Name;
            return (!type.IsGenericType || type.GetGenericArguments().All(IsSavedType))
                   && (type.IsPrimitive || type.IsEnum || assemblyName.StartsWith("GARSALIA.") || assemblyName.StartsWith("UI.")
                       || FrameworkTypes.Contains(type.IsGenericType ? type.GetGenericTypeDefinition() : type));
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            var mapped = MapSpecificTypes(assemblyName, typeName);
            if (mapped != null)
            {
                return Admitted(mapped, assemblyName, typeName);
            }

            var type = Type.GetType($"{typeName}, {assemblyName}", false);
            if (type != null)
            {
                return Admitted(type, assemblyName, typeName);
            }

            var shortAssemblyName = new AssemblyName(assemblyName).Name;
            type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetName().Name == shortAssemblyName)
                .Select(a => a.GetType(typeName, false))
                .FirstOrDefault(t => t != null);
            return Admitted(type ?? _findType?.Invoke(typeName), assemblyName, typeName);
        }
    }
}

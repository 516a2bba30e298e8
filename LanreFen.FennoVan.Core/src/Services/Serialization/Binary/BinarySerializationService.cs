/*
 * Saves object graphs with the framework's binary formatter, either to a file or as Base64 text,
 * and reads them back. Every call builds a fresh formatter through GetSerializer, so the only
 * state shared between calls is the logger. While reading, the formatter's nested binder checks
 * each type named in the data and rejects any type outside the program's assemblies and a fixed
 * framework list, which makes the read fail. Except for the multi-entry read, the Try methods
 * catch exceptions, log them and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Common.Logging;

namespace LanreFen.FennoVan.Core.Services.Serialization.Binary
{
    public class BinarySerializationService : ISerializer
    {
        #region Fields

        private readonly ILog _logger;

        #endregion

        #region Constructor/Destructor

        public BinarySerializationService(ILog logger)
        {
            _logger = logger;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The binder only takes part when reading. Writing records whatever types the graph holds,
        /// so a graph with an unlisted type writes without error but cannot be read back.
        /// </summary>
        private BinaryFormatter GetSerializer()
        {
            return new BinaryFormatter { Binder = new SavedTypesBinder() };
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Builds only the types that the service's files and messages hold: the program's own
        /// (FennoVan.*, LanreFen.*) types, enums, primitives and the plain framework values and
        /// collections they keep, with the default comparers of their dictionaries (DayOfWeek stands
        /// for any enum key); any other type is refused.
        /// </summary>
        internal sealed class SavedTypesBinder : SerializationBinder
        {
            private static readonly HashSet<Type> FrameworkTypes = new HashSet<Type>
            {
                typeof(object), typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(Guid), typeof(Nullable<>),
                typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), typeof(Tuple<,>),
                typeof(IPAddress), typeof(System.Drawing.Bitmap), typeof(object).Assembly.GetType("System.UnitySerializationHolder"),
                EqualityComparer<string>.Default.GetType().GetGenericTypeDefinition(),
                EqualityComparer<object>.Default.GetType().GetGenericTypeDefinition(),
                EqualityComparer<DayOfWeek>.Default.GetType().GetGenericTypeDefinition()
            };

            /// <summary>
            /// An unknown type and a type that fails IsSavedType both raise SerializationException.
            /// The calling Try method logs it and returns false.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsSavedType(type))
                {
                    throw new SerializationException("Type " + typeName + ", " + assemblyName + " is not one the program saves");
                }

                return type;
            }

            internal static bool IsSavedType(Type type)
            {
                // Arrays and other element-bearing types are judged by what they hold: int[][]
                // unwraps to int[], then to int, which passes as a primitive.
                if (type.HasElementType)
                {
                    return IsSavedType(type.GetElementType());
                }

                var assemblyName = type.Assembly.GetName().Name;
                // A generic type needs every argument to pass and its open definition to be listed
                // or to come from the program's assemblies. For example, Dictionary<string,
                // List<Guid>> passes, since string, Guid, List<> and Dictionary<,> are all listed.
                // Any enum passes, framework ones included. The prefix must include the dot, so an
                // assembly named FennoVanTools fails.
                return (!type.IsGenericType || type.GetGenericArguments().All(IsSavedType))
                       && (type.IsPrimitive || type.IsEnum || assemblyName.StartsWith("FennoVan.") || assemblyName.StartsWith("LanreFen.")
                           || FrameworkTypes.Contains(type.IsGenericType ? type.GetGenericTypeDefinition() : type));
            }
        }

        #endregion

        #region ISerializer Implementation

        public bool TryWriteFile(object data, string fileName)
        {
            try
            {
                // FileMode.Create replaces an existing file, so a write that fails part way can
                // leave a cut-off file behind while the method returns false.
                using (var outstream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    GetSerializer().Serialize(outstream, data);
                }
            }
            catch (Exception e)
            {
                _logger.Error(f => f("File serialization failed"), e);
                return false;
            }

            return true;
        }

        public bool TryReadFile<T>(out T data, string fileName) where T : class
        {
            data = default(T);

            try
            {
                using (Stream openFileStream = File.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    // The as T cast turns a graph of another type into null instead of throwing.
                    // That case, like a stored null, is caught by the check below and logged
                    // without an exception.
                    data = GetSerializer().Deserialize(openFileStream) as T;
                }

                if (data == null)
                {
                    _logger.Error(f => f("File deserialization failed"));
                    return false;
                }
            }
            catch (Exception e)
            {
                _logger.Error(f => f("File deserialization failed"), e);
                return false;
            }

            return true;
        }

        public bool TryReadMultiEntryFile<T>(out List<T> data, string fileName) where T : class
        {
            // Throws rather than returning false, so callers must not send multi-entry reads to
            // this service.
            throw new NotSupportedException();
        }

        public bool TrySerialize(object data, out string message)
        {
            message = null;

            try
            {
                using (var stream = new MemoryStream())
                {
                    GetSerializer().Serialize(stream, data);
                    stream.Flush();
                    stream.Position = 0L;

                    // ToArray copies the whole stream whatever its position. Base64 encodes every
                    // three bytes as four characters, so a 300-byte graph becomes 400 characters.
                    message = Convert.ToBase64String(stream.ToArray());
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.Error(f => f("File serialization failed"), e);
                return false;
            }
        }

        public bool TryDeserialize<T>(string message, out T data)
        {
            data = default;

            try
            {
                // Bad Base64 or a null message throws here, and the method returns false.
                using (var stream = new MemoryStream(Convert.FromBase64String(message)))
                {
                    stream.Seek(0, SeekOrigin.Begin);

                    // Unlike TryReadFile, this uses a direct cast, so a graph of another type
                    // throws and the method returns false. When T is a reference type, a stored
                    // null returns true with null data.
                    data = (T)GetSerializer().Deserialize(stream);
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.Error(f => f("File deserialization failed"), e);
                return false;
            }
        }

        #endregion
    }
}

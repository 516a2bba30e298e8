using System;
using System.Collections.Generic;
using System.IO;
using Common.Logging;
using LanreFen.FennoVan.Core.Services.Serialization.Binary;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LanreFen.FennoVan.Core.Services.Serialization.JSon
{
    /// <summary>
    /// JSON (Newtonsoft) serializer for events and data sent over the bus or kept in files. Type
    /// names are written where the declared type differs from the actual one (interface-typed and
    /// base-typed properties), so such members come back with their real type; a type name is
    /// admitted only for the types the binary service saves. A multi-entry file holds one JSON entry
    /// per line.
    /// </summary>
    public class JsonSerializationService : ISerializer
    {
        private readonly ILog _logger;

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new SavedTypesJsonBinder(),
            Formatting = Formatting.None
        };

        public JsonSerializationService(ILog logger)
        {
            _logger = logger;
        }

        public bool TryWriteFile(object data, string fileName)
        {
            try
            {
                File.WriteAllText(fileName, Serialize(data));
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(f => f("File serialization failed"), e);
                return false;
            }
        }

        public bool TryReadFile<T>(out T data, string fileName) where T : class
        {
            data = null;
            try
            {
                data = JsonConvert.DeserializeObject<object>(File.ReadAllText(fileName), Settings) as T;
            }
            catch (Exception e)
            {
                _logger.Error(f => f("File deserialization failed"), e);
                return false;
            }
            if (data != null) return true;
            _logger.Error(f => f("File deserialization failed"));
            return false;
        }

        public bool TryReadMultiEntryFile<T>(out List<T> data, string fileName) where T : class
        {
            data = new List<T>();
            try
            {
                foreach (var line in File.ReadAllLines(fileName))
                {
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    if (JsonConvert.DeserializeObject<object>(line, Settings) is T entry) data.Add(entry);
                }
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(f => f("File deserialization failed"), e);
                data = new List<T>();
                return false;
            }
        }

        public bool TrySerialize(object data, out string message)
        {
            message = null;
            try
            {
                message = Serialize(data);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(f => f("Serialization failed"), e);
                return false;
            }
        }

        public bool TryDeserialize<T>(string message, out T data)
        {
            data = default(T);
            try
            {
                data = (T)JsonConvert.DeserializeObject<object>(message, Settings);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(f => f("Deserialization failed"), e);
                return false;
            }
        }

        /// <summary>Resolves a written type name as Newtonsoft does, then refuses a type the program does not send.</summary>
        private sealed class SavedTypesJsonBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!BinarySerializationService.SavedTypesBinder.IsSavedType(type))
                {
                    throw new JsonSerializationException("Type " + typeName + ", " + assemblyName + " is not one the program sends");
                }

                return type;
            }
        }

        /// <summary>The root always carries its type name, so a receiver can read it as object.</summary>
        private static string Serialize(object data)
        {
            return JsonConvert.SerializeObject(data, typeof(object), Settings);
        }
    }
}

/*
 * Picks a concrete class for a type marked with KnownType attributes by matching the JSON object's
 * keys against each known type's public property names, then creates and fills that class.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UI.Settings.Base
{
    public class KnownTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.GetCustomAttributes().Any(v => v is KnownTypeAttribute);
        }

        /// <summary>
        /// The first known type, in the order reflection returns the attributes, whose properties
        /// cover every JSON key wins. An empty object matches the first one. Names are compared
        /// exactly, case included. Keys may be a subset of the properties, so a type with more
        /// properties can win over a closer one listed after it.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            foreach (var attribute in objectType.GetCustomAttributes())
            {
                if (attribute is KnownTypeAttribute knownTypeAttribute)
                {
                    var properties = knownTypeAttribute.Type.GetProperties();
                    var match = true;
                    foreach (var jProperty in jObject)
                    {
                        if (!properties.Any(z => z.Name == jProperty.Key))
                        {
                            match = false;
                            break;
                        }
                    }

                    if (match)
                    {
                        // Activator.CreateInstance needs a public parameterless constructor on the
                        // chosen type.
                        var target = Activator.CreateInstance(knownTypeAttribute.Type);
                        serializer.Populate(jObject.CreateReader(), target);
                        return target;
                    }
                }
            }

            // Reached when no known type has a property for every key.
            throw new Exception("Cannot find a match.");
        }

        public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}

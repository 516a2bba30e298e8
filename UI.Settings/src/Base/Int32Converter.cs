/*
 * Reads a JSON object into a Dictionary<string,object> whose integer values come back as Int32
 * instead of the Int64 that Json.NET produces by default. Only reading is handled: CanWrite is
 * false, so the serializer writes such dictionaries by its own rules.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UI.Localization;
using UI.Settings.SettingsModels;

namespace UI.Settings.Base
{
    public class Int32Converter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Dictionary<string,object>);
        }

        /// <summary>
        /// The reader starts on StartObject. The first Read moves to the first PropertyName (or to
        /// EndObject for an empty object, which yields an empty dictionary). A JSON integer outside
        /// the Int32 range makes Convert.ToInt32 throw OverflowException. A repeated key makes Add
        /// throw ArgumentException.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            Newtonsoft.Json.JsonSerializer serializer)
        {
            var dict = new Dictionary<string,object>();
            reader.Read();
            while (reader.TokenType == JsonToken.PropertyName)
            {
                var key = reader.Value as string;
                reader.Read();
                object value;
                if (reader.TokenType == JsonToken.Integer)
                {
                    value = Convert.ToInt32(reader.Value);
                }
                else
                {
                    // Non-integer values, including nested objects and arrays, are read by the
                    // serializer, which leaves the reader on the value's last token.
                    value = serializer.Deserialize(reader);
                }
                dict.Add(key, value);
                // Moves past the value to the next PropertyName, or to EndObject, which ends the
                // loop.
                reader.Read();
            }

            return dict;

        }

        public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}

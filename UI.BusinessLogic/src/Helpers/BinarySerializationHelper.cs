using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace UI.BusinessLogic
{
    public static class BinarySerializationHelper
    {
        /// <summary>A deep copy made by serializing the object (as for saving) and reading it back.</summary>
        public static T GetClone<T>(T source)
        {
            if (source == null)
            {
                return default;
            }
            var formatter = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}

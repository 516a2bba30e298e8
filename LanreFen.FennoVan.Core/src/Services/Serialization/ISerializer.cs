using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Services.Serialization
{
    /// <summary>
    /// Every member returns success as a bool instead of throwing, so callers must check the result
    /// before using the out value.
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// Write data to a file.
        /// </summary>
        bool TryWriteFile(object data, string fileName);

        /// <summary>
        /// Read data from a file. (Single entry. Upon failure, the entry will be null.)
        /// </summary>
        bool TryReadFile<T>(out T data, string fileName) where T : class;

        /// <summary>
        /// Read data from a file. (List entries. Upon failure, the returned list will be empty.)
        /// </summary>
        bool TryReadMultiEntryFile<T>(out List<T> data, string fileName) where T : class;

        /// <summary>
        /// Serialize an object into a string.
        /// </summary>
        bool TrySerialize(object data, out string message);

        /// <summary>
        /// Deserialize a string into an object.
        /// </summary>
        bool TryDeserialize<T>(string message, out T data);
    }
}

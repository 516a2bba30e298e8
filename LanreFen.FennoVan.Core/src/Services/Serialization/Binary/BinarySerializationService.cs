using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Common.Logging;

namespace LanreFen.FennoVan.Core.Services.Serialization.Binary
{
    /// <summary>
    /// ISerializer built on BinaryFormatter. Every failure is logged and reported as false instead
    /// of thrown, except in TryReadMultiEntryFile. Objects written must be of types marked
    /// Serializable.
    /// </summary>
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
        /// Creates a new formatter per call, so no formatter state is shared between calls or
        /// threads.
        /// </summary>
        private BinaryFormatter GetSerializer()
        {
            return new BinaryFormatter();
        }

        #endregion

        #region ISerializer Implementation

        public bool TryWriteFile(object data, string fileName)
        {
            try
            {
                // FileMode.Create truncates an existing file. If Serialize fails partway, the file
                // is left partly written and the method returns false.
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
                    // The as-cast turns a payload of the wrong type into null. The null check
                    // below treats that as a failure rather than throwing InvalidCastException.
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
            // Always throws. Callers must not route multi-entry files to this serializer.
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

                    // Base64 lets the binary payload travel as text. TryDeserialize reverses this
                    // step.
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
            // On any failure, data stays at its default value.
            data = default;

            try
            {
                using (var stream = new MemoryStream(Convert.FromBase64String(message)))
                {
                    stream.Seek(0, SeekOrigin.Begin);

                    // Direct cast, so a payload of another type throws InvalidCastException, which
                    // is caught and returned as false. Invalid Base64 fails the same way, with
                    // FormatException.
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

using System.Collections.Generic;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// A file that contains everything related to a specific toy world, serialized.
    /// </summary>
    public class SegmentedMetrologyFile : SegmentedFile
    {
        #region member data

        /// <summary>
        /// the tag used to identify the MetrologyBuilding segment.
        /// </summary>
        public const string MetrologyBuildingKey = "MetrologyBuilding";        
        #endregion

        #region properties
        /// <summary>
        ///  Required to be implemented by subclasses.
        /// </summary>
        protected override byte[] FileStamp
        {
            // Each call returns a new array, so a caller that changes the returned bytes cannot
            // alter the stamp used by later calls.
            get { return new byte[]{11, 21, 31, 41, 51, 61, 71, 83, 93, 103, 114, 124, 134, 145, 155, 168,
            54,  23, 250, 72,  12,  67,   0, 194, 130,  10,  44,  77, 211,  99,  18,  89 }; }
        }
        #endregion

        #region Custom Serializer

        /// <summary>
        /// Maintains the dictionary of custom serializers for the semantic segment keys. Does not contain
        /// Framework special cases, which will be overridden anyway.  Must be overridden in domains that need
        /// to saved toys or framework objects.
        /// </summary>
        protected override Dictionary<string, ISerializer> GetCustomSegmentSerializers()
        {
            // The base dictionary may be null, so a new one is created here to hold this file
            // type's own segment serializer.
            Dictionary<string, ISerializer> returnDictionary = base.GetCustomSegmentSerializers();
            if (returnDictionary == null)
            {
                returnDictionary = new Dictionary<string, ISerializer>();
            }

            // Dictionary.Add throws if the base already registered this key, so the base set must
            // never contain MetrologyBuildingKey.
            returnDictionary.Add(MetrologyBuildingKey, new BinarySerializerMetrology());

            return returnDictionary;
        }

        #endregion
    }

}

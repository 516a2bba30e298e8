/*
 * Holds one instrument's model as loaded by the list-file parser: an identifier, resolution
 * values, per-link model data ordered outward from the base, and concatenated base transforms,
 * each kept in a thread-safe list wrapper. Custom serialization writes each wrapper as a plain
 * List under a fixed key, and the private constructor reads the same keys back into new wrappers.
 * A key name or element type changed on one side must change on the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Logging;
using System.Linq.Expressions;

namespace GARSALIA.Instruments
{
    [Serializable()]
    public class InstrumentModel : ISerializable
    {

        public InstrumentModel()
        {
            Resolution = new GarsaliaThreadSafeList<double>();
            Models = new GarsaliaThreadSafeList<InstrumentModelData>();
            CadGroupToBase = new GarsaliaThreadSafeList<NTransform>();

        }//end Construction

        /// <summary>
        /// Alpha numeric identifier
        /// </summary>
        public string ModelId { get; set; }

        public GarsaliaThreadSafeList<double> Resolution { get; set; }

        /// <summary>
        /// Contains the Single model data object for the list.  List is in order
        /// of disance from the base.
        /// </summary>
        public GarsaliaThreadSafeList<InstrumentModelData> Models { get; set; }
        /// <summary>
        /// The concatenated transform that combines cad group transforms and prejoint transforms.
        /// </summary>
        public GarsaliaThreadSafeList<NTransform> CadGroupToBase { get; set; }

        #region Serialization ISerializable


        /// <summary>
        /// The formatter calls this instead of the public constructor, so nothing is
        /// pre-initialized. If a SerializationException is raised, the property being read and
        /// every property after it stays null.
        /// </summary>
        private InstrumentModel
            (SerializationInfo info, StreamingContext context)
        {
            try
            { 
            ModelId =  info.GetString("ModelId");


            Resolution = new GarsaliaThreadSafeList<double>(
                (List<double>)info.GetValue("Resolution", typeof(List<double>)));

            Models = new GarsaliaThreadSafeList<InstrumentModelData>(
                (List<InstrumentModelData>)info.GetValue("Models",
                typeof(List<InstrumentModelData>)));

            var dummyResult = info.GetValue("Models",
                typeof(List<InstrumentModelData>));

            CadGroupToBase = new GarsaliaThreadSafeList<NTransform>(
                (List<NTransform>)info.GetValue("CadGroupToBase",
                typeof(List<NTransform>)));
            }
            catch(System.Runtime.Serialization.SerializationException)
            {
            }
        }
        #region ISerializable Members
        public void GetObjectData
             (SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ModelId", ModelId);
            // ToList writes a snapshot of the wrapper contents, matching the List casts used when
            // reading back.
            info.AddValue("Resolution", Resolution.ToList());
            info.AddValue("Models", Models.ToList());
            info.AddValue("CadGroupToBase", CadGroupToBase.ToList());

        }
        #endregion

        #endregion//Serialization
    }//end InstrumentModel
}

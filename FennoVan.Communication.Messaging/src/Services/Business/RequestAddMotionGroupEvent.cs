using FennoVan.Core.Data.Programs.Sensors;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Event used to request a <see cref="MeasurementGroup"/> to be associated to the
    /// Business.
    /// </summary>
    /// <seealso cref="RequestAddCommandEvent" />
    [Serializable]
    public class RequestAddMotionGroupEvent : RequestAddCommandEvent
    {
        /// <summary>
        /// List of <see cref="BfKey"/>'s to be associated to the
        /// motion group.
        /// </summary>
        public List<BfKey> Associations { get; set; }

        /// <summary>
        /// Flag for creating a new program.
        /// </summary>
        public bool CreateNewProgram { get; set; }

        /// <summary>
        /// Instance to be used for associating a <see cref="MeasurementGroup"/> to the 
        /// Business.
        /// </summary>
        /// <param name="activeSensor">Sensor to be associated to the <see cref="MeasurementGroup"/> .</param>
        /// <param name="activeProgram">Program to be used to associate the <see cref="MeasurementGroup"/> .</param>
        /// <param name="associations">Associations to be associated to the <see cref="MeasurementGroup"/> </param>
        /// <param name="createNewProgram">Flag for creating a new program.</param>
        [JsonConstructor]
        public RequestAddMotionGroupEvent(BfKey activeSensor, BfKey activeProgram,
            List<BfKey> associations, bool createNewProgram = false) : base(typeof(MeasurementGroup),
            activeSensor, null, null, activeProgram, false)
        {
            // The list is stored as given and is not copied.
            Associations = associations;
            CreateNewProgram = createNewProgram;
        }
    }
}

using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Measurements;
using Newtonsoft.Json;

namespace FennoVan.Backend.Common.Measurements
{
    /// <summary>
    /// Contains information about a measurement taken with a sensor or a tool.
    /// </summary>
    [Serializable]
    public class MeasurementInfo : IMeasurementInfo
    {
        /// <summary>
        /// Default Constructor
        /// </summary>

        [JsonConstructor]
        public MeasurementInfo()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="MeasurementInfo"/> class.
        /// </summary>
        /// <param name="sensor">The sensor.</param>
        /// <param name="tool">The tool.</param>
        /// <param name="measuredObject">The measured object.</param>
        /// <param name="type">The type.</param>
        /// <param name="simulated">if set to <c>true</c> the measurement is simulated.</param>
        public MeasurementInfo(BfKey sensor, BfKey tool, BfKey measuredObject, MeasurementType type, bool simulated = false)
        {
            // This overload is the only one that sets MeasuredObject. It stamps Time with local
            // DateTime.Now at construction.
            Sensor = sensor;
            Tool = tool;
            MeasuredObject = measuredObject;
            Type = type;
            Simulated = simulated;
            Time = DateTime.Now;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="MeasurementInfo"/> class.
        /// </summary>
        /// <param name="sensor">The sensor.</param>
        /// <param name="tool">The tool.</param>
        /// <param name="time">The time when the measurement was taken.</param>
        /// <param name="type">The type.</param>
        /// <param name="simulated">if set to <c>true</c> the measurement is simulated.</param>
        public MeasurementInfo(BfKey sensor, BfKey tool, DateTime time, MeasurementType type, bool simulated = false)
        {
            // MeasuredObject is left at its default here. Time is taken from the caller unchanged.
            Sensor = sensor;
            Tool = tool;
            Time = time;
            Simulated = simulated;
            Type = type;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="MeasurementInfo"/> class.
        /// </summary>
        /// <param name="sensor">The sensor.</param>
        /// <param name="tool">The tool.</param>
        /// <param name="type">The type.</param>
        /// <param name="simulated">if set to <c>true</c> the measurement is simulated.</param>
        public MeasurementInfo(BfKey sensor, BfKey tool, MeasurementType type, bool simulated = false)
        {
            // MeasuredObject is left at its default. Time is the local clock at construction, not
            // when the sensor sampled.
            Sensor = sensor;
            Tool = tool;
            Time = DateTime.Now;
            Simulated = simulated;
            Type = type;
        }

        /// <summary>
        /// The date and time the measurement was taken.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Flag determining if the measurement was simulated or not.
        /// </summary>
        public bool Simulated { get; set; }

        /// <summary>
        /// The <see cref="BfKey">key</see> that identifies the sensor used to make the measurement.
        /// </summary>
        public BfKey Sensor { get; set; }

        /// <summary>
        /// The <see cref="BfKey">key</see> that identifies the tool that was measured.
        /// </summary>
        public BfKey Tool { get; set; }

        /// <summary>
        /// The <see cref="BfKey">key</see> that identifies the target object that was measured.
        /// </summary>
        public BfKey MeasuredObject { get; set; }

        /// <summary>
        /// Defines the type of measurement taken.
        /// </summary>
        public MeasurementType Type { get; set; }

        /// <summary>
        /// Indentifier for the batch of like measurements that this measurement was a part of.
        /// </summary>
        public BfKey BatchId { get; set; }
    }
}

using System;
using FennoVan.Core.Data.Programs.Commands;
using FennoVan.Core.Data.Sensors.Settings;

namespace FennoVan.Core.Data.Programs.Sensors
{
    /// <summary>
    ///     This <see cref="Command" /> is used in a program to start measuring with a <see cref="Sensors.Sensor" />
    /// </summary>
    [Serializable]
    public class StartMeasuringCommand : SensorCommand
    {
        /// <summary>
        ///     Gets or sets the measurement setting which are to be used for a measurement with the <see cref="SensorCommand" />
        /// </summary>
        public MeasurementSettings Settings { get; set; }
    }
}

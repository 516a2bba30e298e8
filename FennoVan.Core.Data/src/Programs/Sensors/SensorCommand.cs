using System;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Sensors
{
    /// <summary>
    ///     This <see cref="Command" /> will be used in a <see cref="Program" /> to trigger measurement with a
    ///     <see cref="Sensors.Sensor" />. The <see cref="Sensor" /> to trigger is defined in <see cref="Sensor"></see>
    /// </summary>
    [Serializable]
    public class SensorCommand : Command
    {
        /// <summary>
        ///     The key to the associated <see cref="Sensors.Sensor" />. Used to execute the command.
        /// </summary>
        public BfKey Sensor { get; set; }
    }
}

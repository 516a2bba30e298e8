using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Core.Data.Sensors;
using FennoVan.Core.Data.Sensors.Settings;

namespace FennoVan.Core.Data.Programs.Sensors
{
    /// <summary>
    ///     This <see cref="Command" /> will be used in a <see cref="Program" /> to start multi measurement with a
    ///     <see cref="Sensors.Sensor" />
    /// </summary>
    [Serializable]
    public class MeasurementGroup : SensorCommand
    {
        /// <summary>
        ///     Associated <see cref="VisualItem" />s to be projected on.
        /// </summary>
        public List<BfKey> Associations { get; set; } = new List<BfKey>();

        /// <summary>
        ///     Indicates if recorded measurement-data should be removed or not.
        /// </summary>
        public bool ClearData { get; set; } = true;
    }
}

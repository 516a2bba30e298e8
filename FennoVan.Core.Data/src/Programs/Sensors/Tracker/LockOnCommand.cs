using System;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Sensors.Tracker
{
    /// <summary>
    ///     The <see cref="SensorCommand" /> to lock on to a <see cref="FennoVan.Core.Data.Tools.Tracker.Tracker" />
    /// </summary>
    [Serializable]
    public class LockOnCommand : SensorCommand
    {
        /// <summary>
        ///     The key to the Tracker to LockOn to. Note this is the same ID as the one provided in
        ///     <see cref="SensorCommand" />
        /// </summary>
        public BfKey Target { get; set; }
    }
}

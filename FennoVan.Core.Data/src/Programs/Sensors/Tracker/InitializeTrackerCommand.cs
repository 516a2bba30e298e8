using System;
using FennoVan.Core.Data.Programs.Sensors;

namespace FennoVan.Core.Data.Programs.Sensors.Tracker
{
    /// <summary>
    ///     The <see cref="SensorCommand" /> to Initialize a <see cref="FennoVan.Core.Data.Sensors.Track.Tracker" />
    /// </summary>
    [Serializable]
    public class InitializeTrackerCommand : SensorCommand
    {
    }
}

using System;

namespace FennoVan.Core.Data.Programs.Sensors
{
    /// <summary>
    ///     Use this class to represent a stop measuring command in the programming environment.
    /// </summary>
    [Serializable]
    public class StopMeasuringCommand : SensorCommand
    {
    }
}

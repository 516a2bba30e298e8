using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Framework;

namespace FennoVan.Backend.Common.Controller.LowLevel
{
    /// <summary>
    /// Defines the common low-level interface for any sensor controller.
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.LowLevel.ILowLevelMachineController" />
    public interface ILowLevelSensorController : ILowLevelMachineController
    {
        /// <summary>
        /// Precondition check for TryStartMeasuring.
        /// </summary>
        Success CanMeasure();

        /// <summary>
        /// Starts measuring with the given settings; failure comes back in Success.
        /// </summary>
        Success TryStartMeasuring(IMeasurementSettings settings);

        /// <summary>
        /// Stops measuring; failure comes back in Success.
        /// </summary>
        Success TryStopMeasuring();
    }
}

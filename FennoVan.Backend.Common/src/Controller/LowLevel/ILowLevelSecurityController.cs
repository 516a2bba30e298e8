using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Common.Controller.LowLevel
{
    /// <summary>
    /// Defines the common low-level interface for any security controller.
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.LowLevel.ILowLevelMachineController" />
    public interface ILowLevelSecurityController : ILowLevelMachineController
    {
        /// <summary>
        /// Same contract as ISecurityController.Calibrate, both lists being outputs.
        /// </summary>
        void Calibrate(out System.Collections.Generic.List<BfKey> objectsToIgnore, out System.Collections.Generic.List<Point> polygonAreaPoints);

        /// <summary>
        /// Whether the given machine may run under current sensor readings.
        /// </summary>
        bool CanExecute(BfKey machineId);
    }
}

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Common.Controller.LowLevel
{
    /// <summary>
    /// Defines the common low-level interface for any controller that is able to initialize the state of the machine.
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.LowLevel.ILowLevelMachineController" />
    public interface ILowLevelStateInitializer : ILowLevelMachineController
    {
        /// <summary>
        /// Seeds the driver with a known joint state, without a tool unlike the high-level
        /// IStateInitializer.
        /// </summary>
        void InitializeState(JointSet initialState);
    }
}

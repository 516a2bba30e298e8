using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Common.Controller
{
    /// <summary>
    /// Available controllers indexed by BfKey, that holds the id of the corresponding Model element.
    /// </summary>
    public interface IControllerManager
    {
        /// <summary>
        /// Gets a controller that matches the specified type for a given machine.
        /// </summary>
        /// <typeparam name="T">A type to cast the controller to the correct implementation.</typeparam>
        /// <param name="machineId">The identifer of the corresponding machine.</param>
        /// <returns>The controller instance to work with.</returns>
        T GetController<T>(BfKey machineId) where T : class, IMachineController;

        /// <summary>
        /// Returns all sensors to their idle state.
        /// </summary>
        void StopAllSensors();
    }
}

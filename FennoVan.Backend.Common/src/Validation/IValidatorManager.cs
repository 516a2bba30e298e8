/*
 * Returns typed validators by machine id and stops all sensors, mirroring IControllerManager for
 * controllers.
 */
using FennoVan.Backend.Common.Controller;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Common.Validation
{
    public interface IValidatorManager
    {
        T GetValidator<T>(BfKey machineId) where T : class, IMachineController;

        void StopAllSensors();
    }
}

/*
 * Sensor driver for a white-light device, bound to its white-light state through Initialize.
 */
using FennoVan.Backend.Common.Controller.States;

namespace FennoVan.Backend.Common.Controller.LowLevel
{
  public interface ILowLevelWhiteLightController : ILowLevelSensorController, ILowLevelMachineController
  {
    void Initialize(IWhiteLightState state);
  }
}

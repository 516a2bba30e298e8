/*
 * A turntable state is a robot state plus a server URL.
 */
namespace FennoVan.Backend.Common.Controller.States
{
  public interface ITurntableState : IRobotState, IMachineState, IState
  {
    string ServerUrl { get; set; }
  }
}

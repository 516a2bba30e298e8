/*
 * Base state plus an IP address, without the ConnectionState that IMachineState adds.
 */
using System.Net;

namespace FennoVan.Backend.Common.Controller.States
{
  public interface IWhiteLightState : IState
  {
    IPAddress IpAddress { get; }
  }
}

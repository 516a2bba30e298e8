using LanreFen.FennoVan.Core.Data.Machines;
using System.Net;

namespace FennoVan.Backend.Common.Controller.States
{
  /// <summary>
  /// Defines the basic machine state interface.
  /// </summary>
  /// <seealso cref="FennoVan.Backend.Common.Controller.States.IState" />
  public interface IMachineState : IState
  {
    /// <summary>
    /// Gets or sets the state of the connection.
    /// </summary>
    ConnectionState ConnectionState { get; set; }

    /// <summary>
    /// Gets the IP address.
    /// </summary>
    IPAddress IpAddress { get; }
  }
}

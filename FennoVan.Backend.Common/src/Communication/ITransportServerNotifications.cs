/*
 * Callback sink for server transport events: server start and stop, accepted connections, client
 * connection changes and received binary data.
 */
using FennoVan.Backend.Common.Robots;
using System.Net;

namespace FennoVan.Backend.Common.Communication
{
  public interface ITransportServerNotifications
  {
    /// <summary>
    /// Robot-controller listener; its On... methods take exactly the same parameters as the
    /// Handle... methods here.
    /// </summary>
    IRobotControllerNotifications RobotControllerNotifications { get; set; }

    void HandleServerStateChanged(bool isRunning, IPAddress ipAddress, int port);

    void HandleConnectionAccepted(string address, int localPort, int remotePort);

    void HandleClientConnectionStatusChanged(bool isConnected, IPAddress address, int port, ConnectivityStatus connectivityStatus);

    void HandleBinaryDataReceived(ushort packetLength, byte[] payload);
  }
}

/*
 * Robot-side counterpart of ITransportServerNotifications: its On... methods take the same
 * arguments as the Handle... methods, and it holds a robot client listener in turn.
 */
using FennoVan.Backend.Common.Communication;
using System.Net;

namespace FennoVan.Backend.Common.Robots
{
  public interface IRobotControllerNotifications
  {
    void OnServerStateChanged(bool isRunning, IPAddress ipAddress, int port);

    void OnConnectionAccepted(string address, int localPort, int remotePort);

    void OnClientConnectionStatusChanged(bool isConnected, IPAddress address, int port, ConnectivityStatus connectivityStatus);

    void OnBinaryDataReceived(ushort packetLength, byte[] payload);

    IRobotClientNotifications RobotClientNotifications { get; set; }
  }
}

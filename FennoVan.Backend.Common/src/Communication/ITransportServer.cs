/*
 * Contract for a listening server transport: start listening on a port with a backlog, track
 * listener and client connections, stop or disconnect, and send data through IDataSender.
 */
using System.Net;

namespace FennoVan.Backend.Common.Communication
{
  public interface ITransportServer : IDataSender
  {
    bool IsClientConnected { get; }
    bool IsListenerConnected { get; }
    int Port { get; }
    IPAddress IP { get; }
    bool IsDisconnected { get; set; }

    /// <summary>
    /// Initialize supplies the notification sink for the server's events.
    /// </summary>
    void Initialize(ITransportServerNotifications transportServerNotifications);
    ConnectivityStatus StartListeningAsync(int port, int backLog = 1);
    void Stop();
    ConnectivityStatus DisconnectAsync();
  }
}

/*
 * Contract for a client transport that connects to a server port and address, reports its
 * connection state and sends data through IDataSender.
 */
using System.Net;

namespace FennoVan.Backend.Common.Communication
{
  public interface ITransportClient : IDataSender
  {
    bool IsConnected { get; }
    int Port { get; }
    IPAddress IP { get; }
    ConnectivityStatus ConnectAsync(int port, IPAddress serverAddress = null);
    ConnectivityStatus DisconnectAsync();
    void StartAutomaticReconnect();
    void StopAutomaticReconnect();
  }
}

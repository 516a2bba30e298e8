/*
 * Adds to the server callbacks one for changes in the client's connection to the server.
 */
namespace FennoVan.Backend.Common.Communication
{
  public interface ITransportClientNotifications : ITransportServerNotifications
  {
    void HandleConnectionToServerStatusChanged(bool isConnected, ConnectivityStatus status);
  }
}

/*
 * Defines sending a byte array and the ConnectivityStatus outcomes it can report, from Success
 * through socket, connection, server and send failures.
 */
namespace FennoVan.Backend.Common.Communication
{
    public interface IDataSender
    {
        ConnectivityStatus SendAsync(byte[] data);
    }
    
    public enum ConnectivityStatus
    {
        Success,
        SocketDisconnected, 
        SocketConnected,
        SocketBound,
        InvalidConnectionParameters,
        ConnectionForciblyClosed,
        ServerNotStarted,
        FailedToConnectToTheServer,
        FailedSendingData
    }
}

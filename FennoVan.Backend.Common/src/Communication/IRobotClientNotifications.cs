/*
 * Callback contract for reporting robot client events: server start and stop, accepted
 * connections, and client connection status with a ConnectivityStatus reason.
 */
using System.Net;

namespace FennoVan.Backend.Common.Communication
{
    public interface IRobotClientNotifications
    {
        void HandleServerStateChanged(bool isRunning, IPAddress ipAddress, int port);
        void HandleConnectionAccepted(string address, int localPort, int remotePort);
        void HandleClientConnectionStatusChanged(bool isConnected, IPAddress address, int port, ConnectivityStatus connectivityStatus);
        /// <summary>
        /// Incoming data is reported either as a raw packet with its length or as an already
        /// decoded object; robot initialization and numeric error codes follow.
        /// </summary>
        void HandleBinaryDataReceived(ushort packetLength, byte[] payload);
        void HandleObjectReceived(object obj);
        void HandleConnectionStatusChanged(bool isConnected);
        void HandleRobotInitialized(bool isInitialized);
        void HandleError(int errorCode);
    }
}

/*
 * Abstracts a permission request and a check that a given socket is connected.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace FennoVan.Backend.Common.Communication
{
    public interface ISocketHelper
    {
        bool RequestPermission();
        bool IsSocketConnected(Socket socket);
    }
}

/*
 * Abstracts socket creation; a socket is non-blocking unless a blocking one is requested.
 */
using System.Net.Sockets;

namespace FennoVan.Backend.Common.Communication
{
    public interface ISocketFactory
    {
        Socket CreateSocket(bool isBlocking = false);
    }
}

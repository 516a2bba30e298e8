/*
 * Machine connection states; an unset value means ConnectedToSimulator, the zero member.
 */
namespace LanreFen.FennoVan.Core.Data.Machines
{
    public enum ConnectionState
    {
        ConnectedToSimulator,
        ConnectedToReal,
        ConnectingToReal,
        DisconnectingFromReal
    }
}

/*
 * Two-value connection choice; Connect is the first member, so it is the default zero value.
 */
namespace UI.Interfaces.Data {
    public enum ConnectOrDisconnectOption {
        Connect,
        Disconnect
    }
}

using FennoVan.Backend.Common.Communication;

namespace FennoVan.Backend.Common.Robots.Messages
{
    /// <summary>
    /// A transport message in the Fanuc TCP wire layout.
    /// </summary>
    public interface IFanucTransportSendMessage : ITransportSendMessage
    {
    }
}

/*
 * Transport options: whether bytes are reversed and the expected size of received messages.
 */
namespace FennoVan.Backend.Common.Communication
{
  public interface ITransportSettings
  {
    bool ReverseBytes { get; set; }

    int ReceiveMessageSize { get; set; }
  }
}

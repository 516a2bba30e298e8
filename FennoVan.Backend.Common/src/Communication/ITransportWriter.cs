/*
 * Writes objects to the transport; Initialize supplies the server and message converter it uses.
 */
namespace FennoVan.Backend.Common.Communication
{
  public interface ITransportWriter
  {
    void Initialize(ITransportServer transportServer, IMessageConverter messageConverter);

    void WriteToTransport(object obj);
  }
}

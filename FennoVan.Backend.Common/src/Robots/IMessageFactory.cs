/*
 * Creates send and receive message instances of any requested class type.
 */
namespace FennoVan.Backend.Common.Robots
{
  public interface IMessageFactory
  {
    TSendMsg CreateSendMessage<TSendMsg>() where TSendMsg : class;

    TReceiveMsg CreateReceiveMessage<TReceiveMsg>() where TReceiveMsg : class;
  }
}

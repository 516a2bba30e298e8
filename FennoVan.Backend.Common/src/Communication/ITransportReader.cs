namespace FennoVan.Backend.Common.Communication
{
  /// <summary>
  /// Reads transport payload with a size defined by the corresponding message
  /// </summary>
  public interface ITransportReader
  {
    /// <summary>
    /// Byte buffer holding the data received currently
    /// Only valid in combination with Length
    /// </summary>
    byte[] Buffer { get; }

    /// <summary>
    /// Amount of bytes that have been read
    /// </summary>
    int Length { get; }

    /// <summary>
    /// True if the remote connection is dead and no messages can be received anymore
    /// </summary>
    bool IsDisconnected { get; set; }

    /// <summary>
    /// Reinitialize the transport reader
    /// </summary>
    /// <param name="messageConverter">message provider to obtain the correct message length</param>
    /// <param name="transportSettings">settings that might have been changed</param>
    void Initialize(IMessageConverter messageConverter, ITransportSettings transportSettings);

    /// <summary>
    /// True if all bytes of a message have been read
    /// </summary>
    /// <returns>Whether the message has been read fully</returns>
    bool IsMessageComplete();

    /// <summary>
    /// Read the bytes of the payload depending on the current state
    /// </summary>
    /// <param name="payload">byte buffer with data received</param>
    /// <param name="length">amount of bytes received</param>
    /// <returns>True if new message has been completed from the received packet</returns>
    bool ReadFromTransport(byte[] payload, int length);

    /// <summary>
    /// Clear internal state of the reader
    /// Call after a message was handled
    /// </summary>
    void Clear();
  }
}

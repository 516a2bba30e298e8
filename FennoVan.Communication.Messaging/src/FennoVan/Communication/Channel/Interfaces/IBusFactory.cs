namespace FennoVan.Communication.Channel.Interfaces
{
    /// <summary>
    /// Defines the contract of message bus factory.
    /// </summary>
    public interface IBusFactory
    {
        /// <summary>
        /// Creates an instance of message bus.
        /// </summary>
        /// <returns>An instance of <see cref="IBus"/> class.</returns>
        IBus Create(string[] args);
    }
}

namespace FennoVan.Communication.Channel.Implementation
{
    /// <summary>
    /// Publisher/subscriber indexes of a bus (see IBus.GetPublisher/GetSubscriber).
    /// </summary>
    public static class MessageBus
    {
        /// <summary>The connection between processes.</summary>
        public const int Network = 0;
    }
}

namespace FennoVan.Communication
{
    /// <summary>
    /// Indexes of the publisher and subscribers a PubSubProvider takes from its bus.
    /// </summary>
    public static class BusChannel
    {
        public const int PrimaryPublisher = 0;
        public const int PrimarySubscriber = 0;
        public const int SecondarySubscriber = 1;
    }
}

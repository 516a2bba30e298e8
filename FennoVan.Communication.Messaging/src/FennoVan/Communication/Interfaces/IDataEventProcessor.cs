using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Metrology;

namespace FennoVan.Communication.Interfaces
{
    /// <summary>
    /// One processor per sender component; each data event kind has its own handler, and anything
    /// else goes to ProcessOtherMessages.
    /// </summary>
    public interface IDataEventProcessor
    {
        /// <summary>
        /// The component which this processor refers to.
        /// </summary>
        SenderComponent Component { get; }

        /// <summary>
        /// Create and delete handlers get the typed event, so no casting is needed in
        /// implementations.
        /// </summary>
        void ProcessItemCreated(ItemCreatedEvent createdMsg);
        void ProcessItemDeleted(ItemDeletedEvent deletedMsg);
        void ProcessItemPropertyChanged(PropertyChangedEvent propertyChangedMsg);
        /// <summary>
        /// Receives the common list event base, so all list changes arrive at this single handler.
        /// </summary>
        void ProcessItemListChanged(ListChangedEvent listChangedMsg);
        void ProcessItemTransformChanged(TransformChangedEvent transformMsg);
        /// <summary>
        /// Shadow transforms come in as a separate event type from regular transforms and are
        /// handled apart from them.
        /// </summary>
        void ProcessItemShadowTransformChanged(ShadowTransformChangedEvent transformMsg);
        /// <summary>
        /// A parent change arrives as a DependencyChanged event, not as a transform event.
        /// </summary>
        void ProcessItemParentTransformChanged(DependencyChanged parentChangedMsg);
        /// <summary>
        /// Catch-all for events that do not match any of the typed handlers above.
        /// </summary>
        void ProcessOtherMessages(Event message);

        /// <summary>
        /// After batch processing is done, this method is called so one can do things needed to be executed just once after batch is done executing.
        /// </summary>
        /// <param name="isQueueEmpty">Whether the queue is empty or not.</param>
        void OnBatchProcessingFinished(bool isQueueEmpty);
        
        /// <summary>
        /// Called when Load event is finished (data is loaded succesfully).
        /// </summary>
        /// <param name="loadFinishedEvent"></param>
        void ProcessLoadFinishedChanged(BfLoadFinishedEvent loadFinishedEvent);
    }
}

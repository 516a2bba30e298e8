/*
 * Round-trip sync message. The requester creates it with a fresh id and the component that must
 * answer. That component's EventProcessor marks it processed, stamps itself as Sender and
 * republishes it, and the requester then matches the reply with CheckIsAwaitedResponse.
 */
using System;

namespace FennoVan.Communication.Messaging
{
    [Serializable]
    public class SyncEvent : Data.DataChannelEvent
    {
        public SyncEvent(SenderComponent responseSender)
        {
            SyncId = Guid.NewGuid();
            ResponseSender = responseSender;
        }

        public Guid SyncId { get; set; }
        public SenderComponent ResponseSender { get; set; }
        public bool WasProcessed { get; set; }

        /// <summary>
        /// This is true only for an answered event whose id matches and whose Sender is the awaited
        /// component. An unanswered request fails even when the ids match.
        /// </summary>
        public bool CheckIsAwaitedResponse(Guid syncId, SenderComponent componentToAwait)
        {
            if (!WasProcessed)
            {
                return false;
            }

            return Equals(SyncId, syncId) && componentToAwait == Sender;
        }
    }
}

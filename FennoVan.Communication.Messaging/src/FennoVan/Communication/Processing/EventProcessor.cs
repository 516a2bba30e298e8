/*
 * Gathers data-channel events from a subscriber into an EventQueue and hands each batch to an
 * IDataEventProcessor. Composite events are flattened into their inner events as they arrive.
 * ProcessData dispatches each event on its runtime type. It answers a SyncEvent addressed to this
 * component by republishing it, and after each batch it reports whether new events arrived while
 * the batch ran. Dispose discards queued events before the base class is disposed.
 */
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Metrology;
using Common.Logging;
using LanreFen.FennoVan.Core.Framework;
using System.Collections.Generic;
using System.Threading;

namespace FennoVan.Communication.Processing
{
    public class EventProcessor : ThreadSafeQueueProcessor<Event>
    {
        protected readonly IDataEventProcessor _messageProcessor;
        private readonly ISubscriber _subscriber;
        protected readonly IPublisher _publisher;

        public EventProcessor(IDataEventProcessor messageProcessor, ISubscriber subscriber, IPublisher publisher, ILog logger, string name = "Component DAL Queue") :
            base(new EventQueue(name), logger, ThreadPriority.Highest, true)
        {
            _messageProcessor = messageProcessor;
            _subscriber = subscriber;
            _publisher = publisher;
            // Subscription comes last so that every field used by OnMessage and ProcessData is set
            // before the first event can arrive.
            SubscribeToMsg();
        }

        private void SubscribeToMsg()
        {
            _subscriber.Subscribe<ItemCreatedEvent>(OnMessage);
            _subscriber.Subscribe<ItemDeletedEvent>(OnMessage);
            _subscriber.Subscribe<PropertyChangedEvent>(OnMessage);
            _subscriber.Subscribe<ListClearedEvent>(OnMessage);
            _subscriber.Subscribe<ListItemAddedEvent>(OnMessage);
            _subscriber.Subscribe<ListItemRemovedEvent>(OnMessage);
            _subscriber.Subscribe<ListItemInsertedEvent>(OnMessage);
            _subscriber.Subscribe<ListItemSetEvent>(OnMessage);
            _subscriber.Subscribe<ListItemMovedEvent>(OnMessage);
            _subscriber.Subscribe<ListRangeAddedEvent>(OnMessage);
            _subscriber.Subscribe<ListRangeInsertedEvent>(OnMessage);
            _subscriber.Subscribe<TransformChangedEvent>(OnMessage);
            _subscriber.Subscribe<ShadowTransformChangedEvent>(OnMessage);
            _subscriber.Subscribe<DependencyChanged>(OnMessage);
            // A composite is never queued as itself, and only its inner events enter the queue.
            _subscriber.Subscribe<CompositeEvent>(OnCompositeMsg);
            _subscriber.Subscribe<Messaging.Services.UndoRedo.UndoTransactionEvent>(OnMessage);

            _subscriber.Subscribe<Messaging.Services.UndoRedo.SetUndoStateMarkerEvent>(OnMessage);
            _subscriber.Subscribe<Messaging.Data.DebugStateChangedEvent>(OnMessage);
            _subscriber.Subscribe<ExecutionStateChangedEvent>(OnMessage);
            _subscriber.Subscribe<PointRangeAddedEvent>(OnMessage);
            _subscriber.Subscribe<SyncEvent>(OnMessage);
            _subscriber.Subscribe<BfLoadFinishedEvent>(OnMessage);
        }

        public void CleanUp()
        {
            // The returned batch is dropped, so pending events are discarded without being
            // processed.
            QueueToProcess.DequeueAll();
        }

        private void OnMessage(Event msg)
        {
            QueueToProcess.Enqueue(msg);
        }

        private void OnCompositeMsg(CompositeEvent msgs)
        {
            // The inner events are added in one locked call, so they enter the queue together. A
            // null Events list is ignored by EventQueue.Enqueue.
            QueueToProcess.Enqueue(msgs.Events);
        }

        public override void Dispose()
        {
            CleanUp();
            base.Dispose();
        }

        public override void ProcessData(List<Event> data)
        {
            foreach (var evt in data)
            {
                // Cases are tested top to bottom, and an event takes the first type it matches. A
                // case for a derived type must therefore come before any case for its base type.
                switch (evt)
                {
                    case ItemCreatedEvent e:
                        _messageProcessor.ProcessItemCreated(e);
                        break;
                    case ItemDeletedEvent e:
                        _messageProcessor.ProcessItemDeleted(e);
                        break;
                    case PropertyChangedEvent e:
                        _messageProcessor.ProcessItemPropertyChanged(e);
                        break;
                    case ListChangedEvent e:
                        _messageProcessor.ProcessItemListChanged(e);
                        break;
                    case TransformChangedEvent e:
                        _messageProcessor.ProcessItemTransformChanged(e);
                        break;
                    case ShadowTransformChangedEvent e:
                        _messageProcessor.ProcessItemShadowTransformChanged(e);
                        break;
                    case DependencyChanged e:
                        _messageProcessor.ProcessItemParentTransformChanged(e);
                        break;
                    case SyncEvent e:
                        // Only a SyncEvent that names this processor's component as its responder
                        // is answered. The continue skips to the next event in the batch.
                        if (!object.Equals(e.ResponseSender, _messageProcessor.Component))
                        {
                            continue;
                        }
                        // Skips an already answered event only and moves on to the next one in
                        // the batch.
                        if (e.WasProcessed) { continue; }
                        // The event is marked before it is published, so if the same instance
                        // comes back through the subscriber, the check above skips it.
                        // CheckIsAwaitedResponse also returns false until this flag is set.
                        e.WasProcessed = true;
                        // Sender becomes this component, which is the value CheckIsAwaitedResponse
                        // compares against the awaited component.
                        e.Sender = _messageProcessor.Component;
                        _publisher.Publish(e);
                        break;
                    case BfLoadFinishedEvent e:
                        _messageProcessor.ProcessLoadFinishedChanged(e);
                        break;
                    default:
                        // Events with no dedicated case, including any inner event of a composite,
                        // end up here.
                        _messageProcessor.ProcessOtherMessages(evt);
                        break;
                }
            }
            // This runs once per batch, even for an empty one. It receives true when the queue is
            // still empty at this moment, meaning nothing arrived while the batch was handled.
            _messageProcessor.OnBatchProcessingFinished(QueueToProcess.IsEmpty);
        }
    }
}

/*
 * Tests the event processor, which subscribes to the bus, passes data events to a processor
 * implementation and reports the end of each batch. Each test forms a batch by accumulating on the
 * publisher and releasing it as one composite. The first test shows that repeated changes to one
 * property of one item collapse to the last value. The second shows that a sync event already
 * marked as processed does not stop the changes after it from being processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Logging.Simple;
using FennoVan.Communication.Channel;
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Metrology;
using FennoVan.Communication.Processing;
using LanreFen.FennoVan.Core.Data;
using Xunit;

namespace FennoVan.Tests
{
    public class ProcessingTests
    {
        [Fact]
        public void ProcessorCollapsesRepeatedPropertyChangesToTheLast()
        {
            var bus = new Bus();
            var publisher = bus.GetPublisher();
            var sink = new RecordingProcessor();
            var item = new BfKey(Guid.NewGuid());
            // The processor's subscriber and publisher come from the same bus as the test's
            // publisher, so it receives the released composite; it is disposed when the block
            // ends.
            using (new EventProcessor(sink, bus.GetSubscriber(), bus.GetPublisher(), new NoOpLogger()))
            {
                publisher.AccumulateDataEvents();
                publisher.Publish(new PropertyChangedEvent(item, "Name", "a", "b"));
                publisher.Publish(new PropertyChangedEvent(item, "Mass", 1.0, 2.0));
                publisher.Publish(new PropertyChangedEvent(item, "Name", "b", "c"));
                publisher.Release();

                // BatchDone is set by OnBatchProcessingFinished, so this wait, up to five seconds,
                // holds the test until the batch is processed and Changes can be read.
                Assert.True(sink.BatchDone.Wait(TimeSpan.FromSeconds(5)));
            }

            // Name changed twice, a to b and then b to c, and only c remains; the expected order
            // puts Mass before Name, not in publish order.
            Assert.Equal(new[] { "Mass:2", "Name:c" }, sink.Changes.ToArray());
        }

        [Fact]
        public void AnAnsweredSyncEventLeavesTheRestOfItsBatchProcessed()
        {
            var bus = new Bus();
            var publisher = bus.GetPublisher();
            var sink = new RecordingProcessor();
            var item = new BfKey(Guid.NewGuid());
            using (new EventProcessor(sink, bus.GetSubscriber(), bus.GetPublisher(), new NoOpLogger()))
            {
                // The responder gets its own answered sync event back, with a change after it in the same batch.
                publisher.AccumulateDataEvents();
                publisher.Publish(new SyncEvent(SenderComponent.Model) { WasProcessed = true });
                publisher.Publish(new PropertyChangedEvent(item, "Name", "a", "b"));
                publisher.Release();

                Assert.True(sink.BatchDone.Wait(TimeSpan.FromSeconds(5)));
            }

            // Only the change that follows the answered sync event is recorded.
            Assert.Equal(new[] { "Name:b" }, sink.Changes.ToArray());
        }

        /// <summary>
        /// Records each property change as name:value and signals when a batch ends; every other
        /// processor call is ignored.
        /// </summary>
        private sealed class RecordingProcessor : IDataEventProcessor
        {
            /// <summary>
            /// Read only after BatchDone has been set.
            /// </summary>
            public readonly List<string> Changes = new List<string>();
            public readonly ManualResetEventSlim BatchDone = new ManualResetEventSlim();

            public SenderComponent Component => SenderComponent.Model;
            public void ProcessItemPropertyChanged(PropertyChangedEvent e) => Changes.Add(e.PropertyName + ":" + e.NewValue);
            public void OnBatchProcessingFinished(bool isQueueEmpty) => BatchDone.Set();
            public void ProcessItemCreated(ItemCreatedEvent createdMsg) { }
            public void ProcessItemDeleted(ItemDeletedEvent deletedMsg) { }
            public void ProcessItemListChanged(ListChangedEvent listChangedMsg) { }
            public void ProcessItemTransformChanged(TransformChangedEvent transformMsg) { }
            public void ProcessItemShadowTransformChanged(ShadowTransformChangedEvent transformMsg) { }
            public void ProcessItemParentTransformChanged(DependencyChanged parentChangedMsg) { }
            public void ProcessOtherMessages(Event message) { }
            public void ProcessLoadFinishedChanged(BfLoadFinishedEvent loadFinishedEvent) { }
        }
    }
}

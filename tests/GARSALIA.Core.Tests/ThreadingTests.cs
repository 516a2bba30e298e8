/*
 * Tests the queue with its background processor, the queue that keeps only the newest item of
 * chosen types, and the plain, async and culture event managers. Tests wait on a queue marker
 * instead of sleeping: MarkQueueAndWaitForMarkerToBeProcessed returns once everything queued
 * before the marker has been handed to the processor, so Seen can then be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using Xunit;

namespace GARSALIA.Core.Tests
{
    public class ThreadingTests
    {
        private enum Evt { Changed, Other, Any, Disposed }

        /// <summary>Records every packet it is handed, batch by batch.</summary>
        private sealed class RecordingProcessor : GarsaliaQueueProcessor
        {
            public readonly List<object> Seen = new List<object>();
            public int Batches;

            public RecordingProcessor(GarsaliaQueue queue) : base(queue)
            {
                // The worker starts here, so packets queued right after construction are taken.
                StartProcessor();
            }

            public override Task OnProcessData(List<object> data)
            {
                Batches++;
                // Markers are dropped from the record so Seen holds only data packets; one call
                // may carry several packets.
                lock (Seen) Seen.AddRange(data.Where(d => !(d is QueueMarker)));
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void Processor_HandlesPacketsInOrder_AndMarkerWaitsForEverythingBefore()
        {
            var queue = new GarsaliaQueue("test");
            using (var processor = new RecordingProcessor(queue))
            {
                queue.Enqueue(1);
                queue.Enqueue(new List<object> { 2, 3 }); // a sequence is queued item by item
                queue.Enqueue(4);
                queue.MarkQueueAndWaitForMarkerToBeProcessed();

                Assert.Equal(new object[] { 1, 2, 3, 4 }, processor.Seen);
            }
        }

        [Fact]
        public void Processor_WhilePaused_TakesNothing_ThenCatchesUpOnResume()
        {
            var queue = new GarsaliaQueue("paused");
            using (var processor = new RecordingProcessor(queue))
            {
                processor.PauseThread(true);
                queue.Enqueue("a");
                // The pause gives the worker time to take "a" if pausing did not hold; the item
                // must still be waiting in the queue afterwards.
                Thread.Sleep(100);
                Assert.Empty(processor.Seen);
                Assert.Equal(1, queue.Count);

                processor.ResumeThread(false);
                queue.MarkQueueAndWaitForMarkerToBeProcessed();
                Assert.Equal(new object[] { "a" }, processor.Seen);
            }
        }

        [Fact]
        public void QueueEx_KeepsOnlyNewestOfLatestOnlyTypes_AndReleasesReplacedMarkers()
        {
            var queue = new GarsaliaQueueEx("latest") { LatestOnlyTypes = new List<Type> { typeof(string), typeof(QueueMarker) } };
            queue.Enqueue("old");
            queue.Enqueue(1);
            var olderMarker = new QueueMarker();
            queue.Enqueue(olderMarker);
            queue.Enqueue("new");
            var newerMarker = new QueueMarker();
            queue.Enqueue(newerMarker);

            var data = queue.DequeueAll();
            // "old" and the older marker are replaced by newer items of their types while the int
            // is kept, and the survivors keep their queue order.
            Assert.Equal(new object[] { 1, "new", newerMarker }, data);

            GarsaliaQueue.ProcessQueueMarkers(data);
            // The older marker never reaches ProcessQueueMarkers, yet it reports processed, so a
            // marker dropped as replaced still frees its waiter.
            Assert.True(olderMarker.WaitToBeProcessed(1000));
        }

        [Fact]
        public async Task Marker_LeftUnprocessedBySubclass_IsStillReleased_AndShieldSkipsWaiting()
        {
            var queue = new GarsaliaQueue("markers");
            using (new RecordingProcessor(queue))
            {
                var waiter = Task.Run(() => queue.MarkQueueAndWaitForMarkerToBeProcessed());
                // The processor only filters markers and never releases them, so the wait
                // finishing before the 5 second delay shows the base class releases them.
                Assert.Same(waiter, await Task.WhenAny(waiter, Task.Delay(5000)));
            }

            var shielded = new GarsaliaQueue("shielded");
            shielded.ActivateShield();
            shielded.MarkQueueAndWaitForMarkerToBeProcessed(); // no processor: returns only because of the shield
            Assert.Equal(0, shielded.Count);
        }

        [Fact]
        public void EventManager_FiresInOrder_TokenDisposeUnregisters_AnyHearsAll_DisposeClears()
        {
            var manager = new EventManager<Evt>(Evt.Disposed);
            var calls = new List<string>();
            var first = manager.Register(Evt.Changed, () => calls.Add("first"));
            manager.Register(Evt.Changed, p => calls.Add("second:" + p));
            manager.Register(Evt.Any, () => calls.Add("any"));

            manager.Fire(Evt.Changed, 7);
            manager.Fire(Evt.Other);
            // Changed reaches its two handlers in registration order, passing 7 to the one taking
            // a parameter; Any hears both Changed and Other.
            Assert.Equal(new[] { "first", "second:7", "any", "any" }, calls);

            calls.Clear();
            // Disposing the token from Register removes just that handler.
            first.Dispose();
            manager.Fire(Evt.Changed, 8);
            Assert.Equal(new[] { "second:8", "any" }, calls);

            calls.Clear();
            manager.Dispose();
            // After Dispose, firing does nothing and a later Register adds no live handler.
            manager.Fire(Evt.Changed);
            manager.Register(Evt.Changed, () => calls.Add("late"));
            manager.Fire(Evt.Changed);
            Assert.Empty(calls);
        }

        [Fact]
        public async Task AsyncEventManager_FireCompletesAfterAllHandlers_AndAFailingHandlerDoesNotStopOthers()
        {
            var manager = new AsyncEventManager<Evt>(Evt.Disposed);
            var done = new List<object>();
            manager.Register(Evt.Changed, async p => { await Task.Delay(50); lock (done) done.Add(p); });
            manager.Register(Evt.Changed, () => throw new InvalidOperationException("handler fault"));
            manager.Register(Evt.Changed, async () => { await Task.Yield(); lock (done) done.Add("plain"); });

            await manager.Fire(Evt.Changed, "payload");

            // Fire completes only after the 50 ms handler, and the throwing handler neither stops
            // the other two nor makes Fire throw.
            Assert.Equal(2, done.Count);
            Assert.Contains("payload", done);
        }

        [Fact]
        public void CultureSet_NotifiesEveryStageInOrder()
        {
            var culture = new CultureChangedEvent();
            var stages = new List<string>();
            culture.Register(CultureEvents.AfterCultureChanged, _ => stages.Add("after"));
            culture.Register(_ => stages.Add("changed"));
            culture.Register(CultureEvents.IncludingVmRedraw, _ => stages.Add("redraw"));

            culture.Fire(CultureEvents.Set, System.Globalization.CultureInfo.InvariantCulture);

            // Set runs the stages in a fixed order whatever the registration order; a Register
            // without a stage joins the plain changed stage.
            Assert.Equal(new[] { "changed", "redraw", "after" }, stages);
        }
    }
}

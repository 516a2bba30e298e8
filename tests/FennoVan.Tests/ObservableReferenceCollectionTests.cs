/*
 * Checks that moving a part to the end of a reference collection publishes a move event. Replayed
 * on a second collection holding the same parts, that event leaves both collections in the same
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Parts;
using FennoVan.Communication.Channel;
using FennoVan.Communication.Messaging.Data;
using Xunit;

namespace FennoVan.Tests
{
    public class ObservableReferenceCollectionTests
    {
        [Fact]
        public void MoveToTheEndIsAppliedAlikeOnAnotherInstance()
        {
            var bus = new Bus();
            var moves = new List<ListItemMovedEvent>();
            bus.GetSubscriber().Subscribe<ListItemMovedEvent>(moves.Add);
            var host = new ModelHost(bus.GetPublisher());
            var parts = new[] { "a", "b", "c" }.Select(name =>
            {
                var part = host.Create<Part>();
                part.Name = name;
                return part;
            }).ToList();
            // Each collection has its own owner, but both reference the same three part objects,
            // added in the same order.
            var local = new ObservableReferenceCollection(host.Create<Part>(), "Inputs", host);
            var replica = new ObservableReferenceCollection(host.Create<Part>(), "Inputs", host);
            local.AddRange(parts);
            replica.AddRange(parts);

            // Index 3 equals the count of three, so the first part goes to the end, giving b, c,
            // a; the single move event is then replayed on the replica.
            local.Move(parts[0], 3);
            replica.HandleListChanged(Assert.Single(moves));

            Assert.Equal(new[] { "b", "c", "a" }, local.Select(i => i.Name));
            Assert.Equal(local.Select(i => i.Name), replica.Select(i => i.Name));
        }
    }
}

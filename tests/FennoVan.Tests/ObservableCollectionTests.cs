/*
 * Checks that moving an item to the end of an owning list publishes a ListItemMovedEvent. Applied
 * to a second list built with the same names, that event yields the same order.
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
    public class ObservableCollectionTests
    {
        /// <summary>
        /// Builds a list named Items owned by a fresh part, then creates and adds one new part for
        /// each name, in order.
        /// </summary>
        private static ObservableCollection List(ModelHost host, params string[] names)
        {
            var list = new ObservableCollection(host.Create<Part>(), "Items", host);
            foreach (var name in names)
            {
                var part = host.Create<Part>();
                part.Name = name;
                list.Add(part);
            }
            return list;
        }

        [Fact]
        public void MoveToTheEndIsAppliedAlikeOnAnotherInstance()
        {
            var bus = new Bus();
            var moves = new List<ListItemMovedEvent>();
            bus.GetSubscriber().Subscribe<ListItemMovedEvent>(moves.Add);
            var host = new ModelHost(bus.GetPublisher());
            var local = List(host, "a", "b", "c");
            var replica = List(host, "a", "b", "c");

            // Moves the first of three items to index 3, one past the last, so it ends up last;
            // the only move event published is then applied to the replica.
            local.Move(local[0], 3);
            replica.HandleListChanged(Assert.Single(moves));

            Assert.Equal(new[] { "b", "c", "a" }, local.Select(i => i.Name));
            Assert.Equal(local.Select(i => i.Name), replica.Select(i => i.Name));
        }
    }
}

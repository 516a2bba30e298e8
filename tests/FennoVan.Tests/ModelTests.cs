/*
 * Tests on the FennoVan model layer that ModelHost builds from data objects and writes back to
 * them. They cover the data-to-model round trip of a repository with a part and a fixture,
 * including how ids and references are carried. They also check that a property set publishes one
 * undoable PropertyChangedEvent on the bus and that applying it backwards does not publish again.
 * The remaining tests check how dropping next to a group orders cell items, that reversing a plane
 * leaves its data unchanged, and where an arc's auxiliary point lands in world coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Backend.Model;
using FennoVan.Backend.Model.Cell;
using FennoVan.Backend.Model.Fixtures;
using FennoVan.Backend.Model.Parts;
using FennoVan.Backend.Model.Primitives;
using FennoVan.Backend.Model.Programs.Motions;
using FennoVan.Communication.Channel;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;
using LanreFen.FennoVan.Core.Math;
using Xunit;
using Data = FennoVan.Core.Data;

namespace FennoVan.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Builds a data repository with one part and one fixture that refers to the part by Id;
        /// the out values let the tests compare against the originals.
        /// </summary>
        private static Data.Repository StoredCell(out Data.Parts.Part part, out Data.Fixtures.Fixture fixture)
        {
            // The transform is X = 100, Y = 0, Z = 50 with Rz = 0.5; the tests read back Rz 0.5
            // and X 100.
            part = new Data.Parts.Part { Name = "Bracket", Transform = Transform.Create(100, 0, 50, 0, 0, 0.5), Mass = 2.5 };
            fixture = new Data.Fixtures.Fixture { Name = "Clamp", Part = part.Id };
            var repository = new Data.Repository { Name = "Cell" };
            repository.Parts.Add(part);
            repository.Fixtures.Add(fixture);
            return repository;
        }

        [Fact]
        public void ModelIsBuiltFromDataAndWrittenBack()
        {
            var host = new ModelHost(new Bus().GetPublisher());
            var stored = StoredCell(out var dataPart, out var dataFixture);

            var repository = host.ToModel<Repository>(stored);

            var part = Assert.IsType<Part>(Assert.Single(repository.Parts));
            var fixture = Assert.IsType<Fixture>(Assert.Single(repository.Fixtures));
            Assert.Equal("Bracket", part.Name);
            // The model part gets a new Id instead of the data Id, and the fixture's Id reference
            // resolves to that same model part object.
            Assert.NotEqual(dataPart.Id, part.Id);
            Assert.Same(part, fixture.Part);
            Assert.Equal(0.5, part.Transform.Rz, 9);

            var back = host.ToData<Data.Repository>(repository);
            var backPart = Assert.IsType<Data.Parts.Part>(Assert.Single(back.Parts));
            var backFixture = Assert.IsType<Data.Fixtures.Fixture>(Assert.Single(back.Fixtures));
            Assert.Equal("Bracket", backPart.Name);
            Assert.Equal(2.5, backPart.Mass);
            // Writing back keeps the model Id, so the part returned to data has a different Id
            // from the stored one, and the fixture's Part key follows it.
            Assert.Equal(part.Id, backPart.Id);
            Assert.Equal(backPart.Id, backFixture.Part);
            Assert.Equal(100, backPart.Transform.X, 9);
        }

        [Fact]
        public void UndoablePropertySetIsUndone()
        {
            var bus = new Bus();
            var changes = new List<PropertyChangedEvent>();
            // The subscription is made before the part is created, so every event published on
            // this bus is recorded.
            bus.GetSubscriber().Subscribe<PropertyChangedEvent>(changes.Add);
            var host = new ModelHost(bus.GetPublisher());
            var part = host.ToModel<Part>(new Data.Parts.Part { Name = "Bracket" });

            // Setting Name publishes exactly one undoable PropertyChangedEvent carrying the part's
            // Id.
            part.Name = "Renamed";
            var change = Assert.Single(changes);
            Assert.True(change.IsUndoable);
            Assert.Equal(part.Id, change.ItemId);

            // Undo applies the change backwards, without publishing it again.
            part.OnPropertyChanged(change.PropertyName, change.NewValue, change.OldValue);

            Assert.Equal("Bracket", part.Name);
            // Still one event, which shows that the backwards application did not publish.
            Assert.Single(changes);
        }

        [Fact]
        public void CellItemsDroppedBeforeOrAfterAGroupAreMovedNextToIt()
        {
            var host = new ModelHost(new Bus().GetPublisher());
            var repository = host.Create<Repository>();
            var group = host.Create<CellItemGroup>();
            var last = host.Create<CellItem>();
            // The repository's top-level order is group, then last.
            repository.CellItems.AddRange(new List<Item> { group, last });
            var before = host.Create<CellItem>();
            var after = host.Create<CellItem>();

            group.Drop(new List<Item> { before }, DropPosition.Before);
            group.Drop(new List<Item> { after }, DropPosition.After);

            // Before goes directly ahead of the group and after directly behind it, still ahead of
            // last; the group's children stay empty, so these drops land beside the group, not
            // inside it.
            Assert.Equal(new Item[] { before, group, after, last }, repository.CellItems.ToList());
            Assert.Empty(group.Children);
        }

        [Fact]
        public void ReversingAPlaneLeavesTheStoredPointsAsTheyWere()
        {
            var host = new ModelHost(new Bus().GetPublisher());
            // Both stored points have Y = 20.
            var stored = new Data.Primitives.Plane { Points = new List<Point> { new Point(10, 20, 0), new Point(-10, 20, 0) } };
            var plane = host.ToModel<Plane>(stored);

            plane.Reverse();

            Assert.Equal(new double[] { -20, -20 }, plane.Points.Select(p => p.Y));
            // Reverse flips the model points to Y = -20 while the stored data still reads 20, so
            // changes to the model do not reach the data object's points.
            Assert.Equal(new double[] { 20, 20 }, stored.Points.Select(p => p.Y));
        }

        [Fact]
        public void ArcAuxiliaryWorldFrameIsTheAuxiliaryPointInTheParentFrame()
        {
            var host = new ModelHost(new Bus().GetPublisher());
            var parent = host.Create<CellItem>();
            // The parent is shifted 100 along X.
            parent.Transform = Transform.Create(100, 0, 0, 0, 0, 0);
            var arc = host.Create<ArcMotion>();
            arc.PhysicalParent = parent;
            arc.Transform = Transform.Create(0, 0, 50, 0, 0, 0);
            arc.Auxiliary = Transform.Create(10, 20, 0, 0, 0, 0);

            var origin = arc.AuxiliaryAbsoluteTransform.Origin;

            // The auxiliary point (10, 20, 0) is placed in the parent frame (100, 0, 0), giving
            // (110, 20, 0); the arc's own Z offset of 50 is not applied to it.
            Assert.Equal(new[] { 110d, 20, 0 }, new[] { origin.X, origin.Y, origin.Z });
        }
    }
}

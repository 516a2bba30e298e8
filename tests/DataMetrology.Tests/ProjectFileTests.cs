/*
 * Round-trips buildings through a SegmentedMetrologyFile held in memory. Save wraps the building
 * in one segment under the building key, and Open reverses that, finishing with PostDeserialize.
 * The tests check that names, serial numbers, computed results and instrument links survive, that
 * the reopened tree still recomputes, and that an older schema is upgraded on open.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Xunit;

namespace DataMetrology.Tests
{
    public class ProjectFileTests
    {
        private static byte[] Save(MetrologyBuilding bld)
        {
            var file = new SegmentedMetrologyFile();
            // The segment is tagged schema 1 here; the building's own DataSchema is checked
            // separately after opening.
            file.Segments.Add(new FileSegment { key = SegmentedMetrologyFile.MetrologyBuildingKey, data = bld, schema = 1 });
            var stream = new MemoryStream();
            Assert.True(file.Save(stream));
            return stream.ToArray();
        }

        /// <summary>Opens a project as the program does: load the segments, take the building, run PostDeserialize.</summary>
        private static MetrologyBuilding Open(byte[] bytes)
        {
            var file = new SegmentedMetrologyFile();
            Assert.True(file.Load(new MemoryStream(bytes)));
            var bld = file.FindSegment(SegmentedMetrologyFile.MetrologyBuildingKey)?.data as MetrologyBuilding;
            Assert.NotNull(bld);
            // PostDeserialize runs after the building is taken from the segment, as on a real
            // open, and the tests expect the upgrade and the restored links after it.
            bld.PostDeserialize();
            return bld;
        }

        [Fact]
        public void SavedProject_OpensAgain_WithItsItemsResultsAndLinksIntact()
        {
            var bld = TestBuilding.New();
            var inst = bld.AddTestInstrument("Tracker");
            var corner = bld.AddConstruction(bld.Root, "Corner", new PointBehavior { DesiredConstructionMethod = ConstructionMethod.FitToPoints }).Toy<GeometryConstruction>();
            foreach (var p in new[] { new NVector(0, 0, 0), new NVector(2, 0, 0), new NVector(0, 2, 0), new NVector(2, 2, 0) })
            {
                // These are the four corners of a 2 by 2 square, so the fitted point is their
                // centroid (1, 1, 0).
                bld.AddMeasurement(corner.GetInputBucket(), "m", new ObservationXyz { Measurement = p }, inst);
            }
            bld.Sweep();

            var opened = Open(Save(bld));

            var openedCorner = opened.Root.GetSpecificDescendentToys<GeometryConstruction>().Single();
            Assert.Equal("Corner", openedCorner.Name);
            Assert.Equal(corner.SerialNumber, openedCorner.SerialNumber);
            Assert.True(openedCorner.ComputationValid);
            TestBuilding.Near(new NVector(1, 1, 0), ((PointToy)openedCorner.GetActualPhysicalToy()).Point);
            var openedInst = opened.Root.GetSpecificDescendentToys<Instrument>().Single();
            var targets = openedCorner.GetInputBucket().GetSpecificChildToysAndDrillContainers<TargetToy>();
            Assert.Equal(4, targets.Count);
            // Same rather than Equal: each observation must refer to the very instrument object of
            // the opened tree.
            Assert.All(targets, t => Assert.Same(openedInst, t.GetObservationBucket().GetSpecificChildToysAndDrillContainers<ObservationXyz>().Single().GetInstrument()));

            // The opened tree still computes: moving the instrument moves the measured feature.
            var moved = new NScalingTransform();
            moved.SetTranslation(new NVector(0, 0, 10));
            // Moving the instrument up 10 in z shifts every measurement it made, so the next Sweep
            // puts the corner at (1, 1, 10).
            opened.MoveInstrument(openedInst, moved);
            opened.Sweep();
            TestBuilding.Near(new NVector(1, 1, 10), ((PointToy)openedCorner.GetActualPhysicalToy()).Point);
        }

        [Fact]
        public void ProjectFromAnOlderSchema_IsUpgradedOnOpen()
        {
            var bld = TestBuilding.New();
            var legacy = new Construction(new PointBehavior());
            bld.AddToy(bld.Root, "Old point", legacy);
            // A schema-0 file: plain Constructions with geometric behaviors predate GeometryConstruction.
            typeof(MetrologyBuilding).GetField("schema", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bld, 0);

            // The private schema field was set to 0 by reflection just before, so the saved file
            // carries the old schema.
            var opened = Open(Save(bld));

            Assert.Equal(0, opened.DataSchema);
            var upgraded = opened.Root.GetSpecificDescendentToys<Construction>().Single();
            Assert.IsType<GeometryConstruction>(upgraded);
            Assert.Equal("Old point", upgraded.Name);
            Assert.Equal(legacy.SerialNumber, upgraded.SerialNumber);
            // The first open still reported the 0 it was saved with; after the upgrade, saving and
            // reopening reports schema 10.
            Assert.Equal(10, Open(Save(opened)).DataSchema);
        }
    }
}

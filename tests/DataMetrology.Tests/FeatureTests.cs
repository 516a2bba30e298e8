using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using Xunit;

namespace DataMetrology.Tests
{
    public class FeatureTests
    {
        /// <summary>Adds a feature of the given behavior with nominal points in its input bucket.</summary>
        private static GeometryConstruction AddFeature(MetrologyBuilding bld, string name, ConstructionBehavior behavior, params NVector[] pts)
        {
            var feature = bld.AddConstruction(bld.Root, name, behavior).Toy<GeometryConstruction>();
            var inputs = feature.GetInputBucketOrAdd();
            for (int i = 0; i < pts.Length; i++)
            {
                bld.AddPoint(inputs, name + " pt" + i, pts[i]);
            }
            return feature;
        }

        /// <summary>A point feature, a line feature and the length dimension between the point and the line's start.</summary>
        private static (GeometryConstruction point, GeometryConstruction line, Construction length) Build(MetrologyBuilding bld)
        {
            var point = AddFeature(bld, "Point", new PointBehavior { DesiredConstructionMethod = ConstructionMethod.FitToPoints },
                new NVector(1, 2, 3), new NVector(3, 2, 3), new NVector(2, 1, 3), new NVector(2, 3, 3));
            var line = AddFeature(bld, "Line", new LineBehavior(), new NVector(0, 0, 1), new NVector(4, 4, 1));
            var length = bld.AddConstruction(bld.Root, "Length", new DimensionBehaviorLength()).Toy<Construction>();
            length.GetInputBucketOrAdd().AddChild(new Cubby(point));
            bld.AddPoint(length.GetInputBucket(), "Corner", new NVector(2, 2, 0));
            bld.OnThingChanged(length);
            return (point, line, length);
        }

        [Fact]
        public void FeaturesOfSeveralKinds_AreComputedFromTheirPointsBySweep()
        {
            var bld = TestBuilding.New();
            var (point, line, length) = Build(bld);
            bld.Sweep();

            foreach (var f in new Construction[] { point, line, length })
            {
                Assert.True(f.ComputationValid, f.Name + ": " + f.ReasonComputationIsInvalid);
            }
            TestBuilding.Near(new NVector(2, 2, 3), ((PointToy)point.GetActualPhysicalToy()).Point);
            var lineGeom = ((LineToy)line.GetActualPhysicalToy()).LineGeom;
            Assert.Equal(1.0, Math.Abs(lineGeom.Frame.GetZAxis().Dot(new NVector(1, 1, 0).Normalize())), 9);
            Assert.Equal(3.0, ((LinearDimensionToy)length.GetActual()).LineGeom.Length, 9);
        }

        [Fact]
        public void MovingAnInputPoint_RecomputesTheFeatureAndWhatDependsOnIt()
        {
            var bld = TestBuilding.New();
            var (point, _, length) = Build(bld);
            bld.Sweep();

            foreach (var p in point.GetInputBucket().GetSpecificChildToysAndDrillContainers<PointToy>())
            {
                p.Point = p.Point + new NVector(0, 0, 4);
                bld.OnThingChanged(p);
            }
            Assert.True(point.Dirty);
            bld.Sweep();

            Assert.False(point.Dirty);
            TestBuilding.Near(new NVector(2, 2, 7), ((PointToy)point.GetActualPhysicalToy()).Point);
            Assert.Equal(7.0, ((LinearDimensionToy)length.GetActual()).LineGeom.Length, 9);
        }

        /// <summary>
        /// A 40 by 10 slot in the world XY plane: a target counts as a candidate while it lies within half
        /// the width plus its offset of the slot plane.
        /// </summary>
        [Fact]
        public void SlotProximity_TakesTargetsWithinHalfTheWidthPlusTheOffsetOfTheSlotPlane()
        {
            var slot = new SlotToy { SlotGeom = new Slot(new NTransform(), 40, 10) };
            var near = new TargetToy { Point = new NVector(0, 7, 1) };
            var far = new TargetToy { Point = new NVector(0, 7, 8) };
            far.GetObservationBucketOrAdd().AddChild(new Cubby(new Observation { Offsets = new TargetOffsets(1) }));

            Assert.Equal(2, slot.GetProximityToFeature(near, false).Value, 9);
            Assert.Null(slot.GetProximityToFeature(far, false));
        }

        /// <summary>
        /// Least-squares features (planes, circles, spheres ..., lines of more than two points) solve
        /// through the optimizer provider, whose licence check stays in force: the sweep stops there.
        /// </summary>
        [Fact]
        public void LeastSquaresFeature_StopsAtTheOptimizerLicence()
        {
            var bld = TestBuilding.New();
            var plane = AddFeature(bld, "Plane", new PlaneBehavior(),
                new NVector(0, 0, 4), new NVector(10, 0, 4), new NVector(0, 10, 4), new NVector(10, 10, 4));

            Assert.Throws<UnauthorizedAccessException>(() => bld.Sweep());
            Assert.False(plane.ComputationValid);
        }
    }
}

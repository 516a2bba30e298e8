/*
 * Checks that a point feature whose inputs are one point and one line computes the point's
 * perpendicular projection onto that line.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Xunit;

namespace DataMetrology.Tests
{
    public class PointBehaviorTests
    {
        [Fact]
        public void AutoPoint_FromOnePointAndOneLine_IsThePointProjectedOntoTheLine()
        {
            var bld = TestBuilding.New();
            var line = bld.AddConstruction(bld.Root, "Line", new LineBehavior()).Toy<GeometryConstruction>();
            bld.AddPoint(line.GetInputBucketOrAdd(), "L0", new NVector(0, 0, 0));
            bld.AddPoint(line.GetInputBucket(), "L1", new NVector(10, 0, 0));
            var point = bld.AddConstruction(bld.Root, "Point", new PointBehavior()).Toy<GeometryConstruction>();
            var inputs = point.GetInputBucketOrAdd();
            bld.AddPoint(inputs, "P", new NVector(3, 4, 5));
            // The line feature itself goes in as an input, wrapped in a Cubby. Its own points lie
            // on the x axis from 0 to 10.
            inputs.AddChild(new Cubby(line));
            bld.OnThingChanged(point);
            bld.Sweep();

            Assert.True(point.ComputationValid, point.ReasonComputationIsInvalid);
            // Projecting (3, 4, 5) onto the x axis keeps x and drops y and z, giving (3, 0, 0).
            TestBuilding.Near(new NVector(3, 0, 0), ((PointToy)point.GetActualPhysicalToy()).Point);
        }
    }
}

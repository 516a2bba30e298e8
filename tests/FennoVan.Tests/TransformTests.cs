/*
 * Checks the Transform math: rotations given to Create read back, the inverse undoes a transform,
 * and the column-major array round-trips. It also checks that modified DH link values round-trip
 * and fill a DhLink, and that closest points between parallel lines lie across from each other.
 */
using LanreFen.FennoVan.Core.Math;
using Xunit;

namespace FennoVan.Tests
{
    public class TransformTests
    {
        [Fact]
        public void CreateReadsBackAndInverseUndoesIt()
        {
            // The last three arguments read back as Rx, Ry and Rz, to nine decimals.
            var t = Transform.Create(10, -20, 30, 0.3, -0.4, 1.2);
            Assert.Equal(0.3, t.Rx, 9);
            Assert.Equal(-0.4, t.Ry, 9);
            Assert.Equal(1.2, t.Rz, 9);

            var p = new Point(1, 2, 3);
            var back = t.Inverse() * (t * p);
            Assert.Equal(0, back.DistanceToPoint(p), 9);
            Assert.Equal(0, (Transform.CreateFromColumnMajorArray(t.ColMajorArrayDoublePrecision()) * p).DistanceToPoint(t * p), 9);
        }

        [Fact]
        public void ModifiedDhLinkReadsBack()
        {
            // The values go in as alpha, a, d, theta, but TryGetDhModified returns them as a, d,
            // alpha, theta, as the asserts pairing 100 with a show.
            var link = Transform.CreateFromModifiedDh(0.5, 100, 20, -0.7);
            Assert.True(link.TryGetDhModified(out var a, out var d, out var alpha, out var theta));
            Assert.Equal(100, a, 9);
            Assert.Equal(20, d, 9);
            Assert.Equal(0.5, alpha, 9);
            Assert.Equal(-0.7, theta, 9);

            // A transform built by Create with only a 0.4 rotation about Y has no modified DH
            // reading, so the call returns false.
            Assert.False(Transform.Create(0, 0, 0, 0, 0.4, 0).TryGetDhModified(out _, out _, out _, out _));
        }

        [Fact]
        public void DhLinkTakesItsValuesFromTheLinkTransform()
        {
            var link = new FennoVan.Core.Data.Machines.DhTables.DhLink();
            link.SetTransform(Transform.CreateFromModifiedDh(0.5, 100, 20, -0.7));
            Assert.Equal(100, link.A, 9);
            Assert.Equal(0.5, link.Alpha, 9);
            Assert.Equal(20, link.D, 9);
            Assert.Equal(-0.7, link.Theta, 9);
        }

        [Fact]
        public void ClosestPointsOfParallelLinesLieAcrossFromEachOther()
        {
            var axis = new NormalVector(1, 0, 0);
            // Both lines run along x, the second through (10, 5, 0); the expected pair is the
            // origin on the first line and (0, 5, 0), straight across from it on the second.
            var pair = Point.ClosestPointsBetweenLines(new Point(0, 0, 0), axis, new Point(10, 5, 0), axis);

            Assert.Equal(0, pair[0].DistanceToPoint(new Point(0, 0, 0)), 9);
            Assert.Equal(0, pair[1].DistanceToPoint(new Point(0, 5, 0)), 9);
        }
    }
}

/*
 * Exercises the core geometry math: composing, inverting and applying NTransform frames, their
 * scale, array and Euler-angle forms, frames built from axes and points, vector products and
 * angles, spherical coordinates, and the point-set and point-cloud containers. Frames are built by
 * setting a translation plus three rotation angles in degrees, and vector results are compared
 * within Tol.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using Xunit;

namespace GARSALIA.Core.Tests
{
    public class MathTests
    {
        private const double Tol = 1e-9;

        private static NTransform Frame(double x, double y, double z, double rx, double ry, double rz)
        {
            var t = new NTransform();
            t.Set(x, y, z, rx, ry, rz);
            return t;
        }

        private static void Near(NVector expected, NVector actual) =>
            Assert.True(expected.IsEqualWithinTolerance(actual, Tol), $"expected {expected}, got {actual}");

        [Fact]
        public void TransformComposeInverseAndMapping()
        {
            var a = Frame(1, 2, 3, 10, 20, 30);
            var b = Frame(-4, 5, 0.5, -35, 60, 170);
            var p = new NVector(0.3, -7, 2);

            // a * b applies b first, and ! is the inverse, so a frame composed with its inverse is
            // the identity.
            Near(a * (b * p), (a * b) * p);
            Near(p, !a * (a * p));
            Assert.True((a * !a).IsIdentity(Tol));

            // Points take the translation, free vectors and directions only the rotation.
            var t = Frame(5, 0, 0, 0, 0, 90);
            // The 90 degree turn about Z takes (1, 0, 0) to (0, 1, 0) before the translation of 5
            // in X is added, giving (5, 1, 0).
            Near(new NVector(5, 1, 0), t * new NVector(1, 0, 0));
            Near(new NVector(0, 1, 0), t * new NFreeVector(1, 0, 0));
            Near(new NVector(0, 1, 0), t * new NUnitVector(1, 0, 0));

            // A scale is kept by composition and undone by the inverse.
            var s = new NScalingTransform(a);
            s.InsertScale(2.0);
            // The inserted scale acts before the frame's rotation and translation, and scales
            // multiply under composition: 2 × 2 = 4.
            Near(a * (p * 2.0), s * p);
            Near(p, !s * (s * p));
            Assert.Equal(4.0, (s * s).GetScale(), 12);

            // Column-major arrays put the translation in 12..14 and read back the same frame.
            double[] col = a.GetAsColMajorArray();
            // Elements 12 to 14 of the column-major 4×4 array hold a's translation (1, 2, 3).
            Assert.Equal(new[] { 1.0, 2, 3 }, col.Skip(12).Take(3).ToArray());
            var back = new NTransform();
            back.SetFromColMajorArray(col);
            Assert.True(back.IsEqualWithinTolerance(a, Tol));
            var fromRows = new NTransform();
            fromRows.SetFromRowMajorArray(a.GetAsRowMajorArray());
            Assert.True(fromRows.IsEqualWithinTolerance(a, Tol));
        }

        [Fact]
        public void EulerAndAxesSettersRoundTrip()
        {
            // Angles are degrees, fixed axes X then Y then Z; GetRotation gives them back.
            var t = new NTransform(0, 0, -90);
            Near(new NVector(0, -1, 0), t * new NVector(1, 0, 0));
            var angles = new NAngleVector(25, -40, 130);
            t.SetRotation(angles);
            Assert.True(t.GetRotation().IsEqualWithinTolerance(angles, 1e-9));
            Assert.True(new NTransform(25, -40, 130).IsEqualWithinTolerance(t, Tol));

            // One Euler component can be changed, the others stay.
            t.SetRotationComponent(NAngleVector.Component.yaw, 10);
            Assert.True(t.GetRotation().IsEqualWithinTolerance(new NAngleVector(25, -40, 10), 1e-9));

            // A joint angle past 90 degrees is not folded into another Euler triple on the next update.
            var link = new NTransform();
            link.SetRotationComponent(NAngleVector.Component.Phi, 100);
            link.SetRotationComponent(NAngleVector.Component.Theta, 30);
            // Phi lands in the second slot and Theta in the third, so the frame equals the one
            // built from (0, 100, 30).
            Assert.True(link.IsEqualWithinTolerance(new NTransform(0, 100, 30), Tol));

            // ZXZ: a turn about Z, about the new X, about the new Z.
            var zxz = new NTransform();
            zxz.SetZXZEulerRotation(new NAngleVector(90, 90, 0));
            // As matrices this is Rz(90)·Rx(90): the X turn lifts Y onto Z and the Z turn then
            // leaves Z unchanged, so the Y axis is (0, 0, 1).
            Near(new NVector(0, 0, 1), zxz.GetYAxis());

            var f = new NTransform();
            // X runs from the origin point toward (3, 1, 1), and (2, 5, 1) lies in the z = 1 plane
            // on the +Y side, so the rotation comes out as the identity.
            f.SetOrigPtXAxisPtXYPlanePt(new NVector(1, 1, 1), new NVector(3, 1, 1), new NVector(2, 5, 1));
            Near(new NVector(1, 1, 1), f.GetTranslation());
            Near(new NVector(1, 0, 0), f.GetXAxis());
            Near(new NVector(0, 1, 0), f.GetYAxis());
            Near(new NVector(0, 0, 1), f.GetZAxis());

            var g = new NTransform();
            g.SetRotationZAxisXAxis(new NUnitVector(0, 0, 2), new NVector(1, 1, 5));
            // The X hint loses its component along Z, (1, 1, 5) becoming (1, 1, 0) before
            // normalising, and Y is Z × X = (-1, 1, 0) normalised.
            Near(new NUnitVector(1, 1, 0), g.GetXAxis());
            Near(new NVector(-1, 1, 0).Normalize(), g.GetYAxis());

            g.FlipZAxisWhilePreservingXAxis();
            Near(new NVector(0, 0, -1), g.GetZAxis());
            Near(new NUnitVector(1, 1, 0), g.GetXAxis());

            var o = new NTransform(new NVector(1, 2, 3), new NUnitVector(0, 1, 0));
            Near(new NVector(0, 1, 0), o.GetZAxis());
            Assert.Equal(0.0, o.GetXAxis().Dot(o.GetZAxis()), 12);
            // The origin moves 2 along the Z axis (0, 1, 0): (1, 2, 3) becomes (1, 4, 3).
            o.ShiftTranslationAlongZAxis(2);
            Near(new NVector(1, 4, 3), o.GetTranslation());
        }

        [Fact]
        public void CrossAndAngleRules()
        {
            var x = new NUnitVector(1, 0, 0);
            var y = new NUnitVector(0, 1, 0);
            Near(new NVector(0, 0, 1), x * y);
            // Vector times vector is the cross product: (0, 3, 0) × (2, 0, 0) = (0, 0, -6).
            Near(new NVector(0, 0, -6), new NVector(0, 3, 0) * new NVector(2, 0, 0));

            var n = new NUnitVector();
            n.Cross(new NVector(0, 2, 0), new NVector(0, 0, 5));
            Near(new NVector(1, 0, 0), n);

            // AngleBetween spans 0 to 180 degrees; the sign-free form folds 135 to 45.
            Assert.Equal(135.0, new NVector(1, 0, 0).AngleBetween(new NVector(-1, 1, 0)), 9);
            Assert.Equal(45.0, new NVector(1, 0, 0).AngleBetweenIgnoreSign(new NVector(-1, 1, 0)), 9);
            // Relative to the axis point (0, 0, 1) the point is (3, 4, 8): 8 along the Z direction
            // and √(9 + 16) = 5 away from the axis.
            Assert.Equal(5.0, new NVector(3, 4, 9).DistanceFromAxisToPoint(new NVector(0, 0, 1), new NVector(0, 0, 7)), 12);
            Assert.Equal(8.0, new NVector(3, 4, 9).DistanceAlongAxisToPoint(new NVector(0, 0, 1), new NVector(0, 0, 7)), 12);

            // Trackers: phi is the zenith angle, theta the azimuth.
            var s = new NVectorSpheric(2, 90, 90);
            Near(new NVector(0, 2, 0), s.GetCartesian());
            var round = new NVectorSpheric(new NVector(1, -2, 3));
            Near(new NVector(1, -2, 3), round.GetCartesian());

            // A direction tilted toward +X in the frame reads as a turn about Y.
            var (aboutX, aboutY) = new NUnitVector(1, 0, 1).GetAngularDeviationFromZAxisInFrame(new NTransform());
            Assert.Equal(0.0, aboutX, 9);
            Assert.Equal(45.0, aboutY, 9);
        }

        [Fact]
        public void PointSetsAndClouds()
        {
            var pts = new List<NVector> { new NVector(0, 0, 0), new NVector(10, 0, 0), new NVector(5, 1, 0), new NVector(5, 4, 0) };
            Assert.True(pts.Find3FarthestPoints(out int i0, out int i1, out int i2));
            // Points 0 and 1 are 10 apart; of the others, (5, 4) is farther from both than (5, 1),
            // so index 3 is the third.
            Assert.Equal(new[] { 0, 1, 3 }, new[] { i0, i1, i2 });

            // The voxel cloud keeps one point per voxel, and a mask removes the points in its voxels.
            var vox = new NVoxelCloud(1.0);
            vox.AddPoints(new[] { new NPoint(0.1, 0.1, 0.1), new NPoint(0.9, 0.2, 0.3), new NPoint(1.5, 0, 0), new NPoint(3.2, 0, 0) });
            // With 1.0 voxels the first two points share the unit cube at the origin, so four
            // points fill three voxels, and the later check shows the first point, x = 0.1, is the
            // one kept.
            Assert.Equal(3ul, vox.GetVoxelCount());
            var mask = new NVoxelCloud(1.0);
            mask.AddPoints(new[] { new NPoint(1.1, 0.5, 0.5) });
            // The mask point falls in the same voxel as (1.5, 0, 0), so exactly that point goes.
            Assert.Equal(1ul, vox.RemovePoints(mask));
            Assert.Equal(new[] { 0.1, 3.2 }, vox.GetVoxelPoints().Select(p => p.x).ToArray());

            var scan = new NScannedPointCloud();
            scan.AddScanLine(new NScanLine { points = { new NPoint(0, 0, 0), new NPoint(2, 0, 0) }, values = new List<double> { 1, -3 } });
            scan.AddScanLine(new NScanLine { points = { new NPoint(9, 0, 0) }, values = new List<double> { 5 } });
            // Within 1.5 of (1, 0, 0) lie the points at x = 0 and x = 2, each 1 away; the one at 9
            // is not.
            Assert.Equal(new[] { 1.0, -3 }, scan.GetRegionalValues(new NVector(1, 0, 0), 1.5));
            // Point indices run across scan lines in order, so index 1 is (2, 0, 0) with value -3.
            Assert.Equal(1ul, scan.RemovePoints(new List<ulong> { 1 }));
            Assert.Equal(new[] { 1.0, 5 }, scan.GetAllValues());
        }
    }
}

/*
 * Tests how geometry primitives project points and report signed distances, how factories build
 * circles, spheres, lines, points and planes from points or intersections, and how a probe ball's
 * radius is taken off. Most shapes sit in one tilted, offset frame and test points are given in
 * its local coordinates, so expected results stay simple local numbers mapped through the same
 * frame. The ellipse and the paraboloid are checked against brute-force sampling instead.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;
using Xunit;

namespace GARSALIA.Geometry.Tests
{
    public class ProjectionTests
    {
        // a frame that is neither at the origin nor axis aligned
        private static NTransform Tilted() => Frame(1.0, -2.0, 3.0, 20.0, -35.0, 50.0);

        private static NTransform Frame(double x, double y, double z, double rx, double ry, double rz)
        {
            var t = new NTransform();
            t.Set(x, y, z, rx, ry, rz);
            return t;
        }

        private static void Near(NVector expected, NVector actual, double tol = 1e-9)
        {
            Assert.True(expected.Distance(actual) <= tol, $"expected {expected}, got {actual}");
        }

        private static double Signed(GeometryBase g, NVector pt)
        {
            // The second argument is taken off the signed distance, as the probe test shows with
            // 1.5 − 1.0 = 0.5; passing 0 gives the raw distance.
            Assert.True(g.ProjectPointToPrimitiveAndGetSignedDistance(pt, 0.0, out var d));
            return d;
        }

        private static double Dist(GeometryBase g, NVector pt) => g.ProjectPoint(pt).point.Distance(pt);

        /// <summary>Brute-force nearest distance from pt to points sampled on a shape (in its frame).</summary>
        private static double SampledDistance(NTransform f, NVector pt, Func<double, double, NVector> surface, int n = 400, int m = 400)
        {
            double best = double.MaxValue;
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= m; j++)
                    best = Math.Min(best, (f * surface((double)i / n, m == 0 ? 0.0 : (double)j / m)).Distance(pt));
            return best;
        }

        [Fact]
        public void Plane_projects_along_normal_and_keeps_place_when_reset_by_coefficients()
        {
            var f = Tilted();
            var plane = new Plane(f);
            var pt = f * new NVector(0.3, -0.7, 2.5);
            Near(f * new NVector(0.3, -0.7, 0), plane.ProjectPoint(pt).point);
            Assert.Equal(2.5, Signed(plane, pt), 9);
            // The offset copy sits 0.5 further along the normal, so the point is 2.0 above it.
            Assert.Equal(2.0, plane.MakeOffsetCopy(0.5).EvaluatePoint(pt), 9);
            plane.InwardPositiveNormals = true;
            Assert.Equal(-2.5, Signed(plane, pt), 9);

            var frame = Frame(5, 0, 0, 0, 0, 90);
            plane.GetCoefficientsInFrame(frame, out var n, out var d);
            plane.SetFromCoefficientsInFrame(frame, n, d + 1.0);
            // Raising d by 1 moves the plane 1 along its normal to local z = 1, so the point 2.5
            // up is 1.5 above it, and the origin moves only along the normal.
            Assert.Equal(1.5, plane.EvaluatePoint(pt), 9);
            Near(f * new NVector(0, 0, 1), plane.GetOrigin());
        }

        [Fact]
        public void Round_shapes_project_radially()
        {
            var f = Tilted();
            var local = new NVector(3.0, 4.0, 1.5);       // 5 from the Z axis, 1.5 up
            var pt = f * local;

            var cyl = new Cylinder { Frame = f, Radius = 2.0, Length = 1.0 };
            var pc = cyl.ProjectPoint(pt);
            // Radial projection scales (3, 4) by 2/5 to (1.2, 1.6) and keeps height 1.5 although
            // Length is 1; the signed distance is 5 − 2 = 3.
            Near(f * new NVector(1.2, 1.6, 1.5), pc.point);
            Assert.Equal(3.0, Signed(cyl, pt), 9);
            var bounded = cyl.ProjectPointBounded(pt);
            Assert.True(bounded.edgeProjection);
            // Bounded projection holds the height at the top, 1.0, and flags an edge hit.
            Near(f * new NVector(1.2, 1.6, 1.0), bounded.point);

            var circle = new Circle(f, 2.0);
            Near(f * new NVector(1.2, 1.6, 0.0), circle.ProjectPoint(pt).point);

            var sphere = new Sphere(f.GetTranslation(), 2.0) { InwardPositiveNormals = true };
            var ps = sphere.ProjectPoint(pt);
            Assert.Equal(2.0, ps.point.Distance(f.GetTranslation()), 9);
            // The point is √27.25 from the centre; with inward normals the normal's dot with the
            // offset is minus the gap, −(√27.25 − 2).
            Assert.Equal(-(local.Length() - 2.0), ps.normal.Dot(pt - ps.point), 9);

            var torus = new Torus(f, 4.0, 1.0);
            // nearest tube centre is 4 out along the same radial (1 short of the point's 5), 1.5 below it
            Assert.Equal(Math.Sqrt(1.0 + 1.5 * 1.5) - 1.0, Signed(torus, pt), 9);
        }

        [Fact]
        public void Cone_projects_onto_its_generator_and_holds_to_its_base()
        {
            var f = Tilted();
            var cone = new Cone(f, 90.0, 2.0);            // radius = height
            var pt = f * new NVector(3.0, 0.0, 1.0);
            var pn = cone.ProjectPoint(pt);
            // With radius equal to height the generators follow r = z; the nearest point on that
            // line to (3, 1) in the XZ plane is (2, 2), √2 away.
            Near(f * new NVector(2.0, 0.0, 2.0), pn.point);
            Assert.Equal(Math.Sqrt(2.0), Signed(cone, pt), 9);
            // Distance from the vertex is measured along the axis here, since at 45 degrees a
            // slant length of 1 would give about 0.707.
            Assert.Equal(1.0, cone.GetRadiusAtDistanceFromVertex(1.0), 12);
            var far = cone.ProjectPointBounded(f * new NVector(5.0, 0.0, 5.0));
            Assert.True(far.edgeProjection);
            // (5, 0, 5) lies on the generator past the height of 2, so bounded projection stops at
            // the base rim.
            Near(f * new NVector(2.0, 0.0, 2.0), far.point);
        }

        [Fact]
        public void Curved_outlines_match_sampled_nearest_distance()
        {
            var f = Tilted();
            var pts = new[] { new NVector(4.0, 1.0, 0.5), new NVector(0.5, 0.2, -1.0), new NVector(-1.0, -3.0, 2.0) }.Select(p => f * p).ToList();

            var ellipse = new Ellipse(f, 3.0, 1.5);
            var para = new Paraboloid(f, 0.8);
            foreach (var pt in pts)
            {
                // The ellipse outline with semi-axes 3 and 1.5 is sampled at 20 001 points, enough
                // to match the projection to 4 places.
                double e = SampledDistance(f, pt, (u, v) => new NVector(3.0 * Math.Cos(2 * Math.PI * u), 1.5 * Math.Sin(2 * Math.PI * u), 0), 20000, 0);
                Assert.Equal(e, Dist(ellipse, pt), 4);
                double p = SampledDistance(f, pt, (u, v) =>
                {
                    double r = 6.0 * u, a = 2 * Math.PI * v;
                    // The sampled surface is z = r²/(4 × 0.8) − 0.8, out to r = 6.
                    return new NVector(r * Math.Cos(a), r * Math.Sin(a), r * r / 3.2 - 0.8);
                });
                Assert.True(Dist(para, pt) <= p + 1e-9, "paraboloid projection is not the nearest point");
                // Sampling can only overestimate, so the projection must be no farther than the
                // samples and within 0.01 of them.
                Assert.True(Math.Abs(p - Dist(para, pt)) < 0.01);
            }
        }

        [Fact]
        public void Slot_ends_follow_slot_type()
        {
            var f = Tilted();
            var slot = new Slot(f, 10.0, 2.0, Slot.TypeOfSlot.Round);
            var beyondEnd = f * new NVector(7.0, 0.0, 0.0);
            // A 10 long, 2 wide round slot has end centres at x = ±4, so (7, 0) projects to the
            // end cap at (5, 0).
            Near(f * new NVector(5.0, 0.0, 0.0), slot.ProjectPoint(beyondEnd).point);
            var diagonal = f * new NVector(6.0, 2.0, 0.0);   // from the end centre (4, 0): (2, 2)
            Assert.Equal(Math.Sqrt(8.0) - 1.0, Dist(slot, diagonal), 9);
            slot.SlotType = Slot.TypeOfSlot.Square;
            // A square end sends the same point to the corner (5, 1).
            Near(f * new NVector(5.0, 1.0, 0.0), slot.ProjectPoint(diagonal).point);
            var inside = f * new NVector(4.5, 0.0, 0.0);
            // A point inside still goes to the nearest outline point, the end 0.5 away rather than
            // a side 1 away.
            Near(f * new NVector(5.0, 0.0, 0.0), slot.ProjectPoint(inside).point);
        }

        [Fact]
        public void Line_projection_and_extent()
        {
            var line = new Line(new NVector(1, 1, 1), new NVector(1, 1, 5));
            var pt = new NVector(4, 1, 7);
            Near(new NVector(1, 1, 7), line.ProjectPoint(pt).point);
            var b = line.ProjectPointBounded(pt);
            Assert.True(b.edgeProjection);
            // Unbounded projection runs on past the end to z = 7; bounded projection stops at the
            // end point (1, 1, 5).
            Near(new NVector(1, 1, 5), b.point);
            line.ReverseDirection();
            Near(new NVector(1, 1, 5), line.GetRay().startPoint);
            Near(new NVector(1, 1, 3), line.GetMidPoint());
            line.AdjustEndsToMatchExtrema(new[] { new NVector(0, 0, 2), new NVector(0, 0, 0) });
            // The off-line points project onto the axis at z = 2 and z = 0, so the line spans 2.
            Assert.Equal(2.0, line.Length, 12);
        }

        [Fact]
        public void Factories_build_through_points_and_refuse_degenerate_input()
        {
            Assert.True(CircleFactory.MakeCircle(new NVector(1, 0, 2), new NVector(-1, 0, 2), new NVector(0, 1, 2), out var c, out _));
            Near(new NVector(0, 0, 2), c.GetOrigin());
            Assert.Equal(1.0, c.Radius, 12);
            Assert.False(CircleFactory.MakeCircle(new NVector(0, 0, 0), new NVector(1, 1, 1), new NVector(2, 2, 2), out _, out var why));
            // Collinear points give no circle, and the reason string is filled.
            Assert.NotNull(why);

            var plane = new Plane(new NVector(0, 0, 0), new NUnitVector(0, 0, 1));
            Assert.True(CircleFactory.MakeCircle(plane, new NVector(2, 3, 0.6), 1.0, out var contact, out _));
            // A ball of radius 1 centred 0.6 above the plane meets it in a circle of radius √(1 −
            // 0.36) = 0.8; at 1.5 above it misses.
            Assert.Equal(0.8, contact.Radius, 12);
            Assert.False(CircleFactory.MakeCircle(plane, new NVector(2, 3, 1.5), 1.0, out _, out _));

            var cone = new Cone(new NTransform(), 90.0, 10.0);
            Assert.True(CircleFactory.MakeCircle(plane.MakeOffsetCopy(3.0), cone, out var cut, out _));
            // The cone's radius equals its height, so the plane 3 up cuts a circle of radius 3.
            Assert.Equal(3.0, cut.Radius, 9);

            Assert.True(SphereFactory.MakeSphere(new NVector(3, 0, 0), new NVector(-1, 0, 0), new NVector(1, 2, 0), new NVector(1, 0, 2), out var s, out _));
            Near(new NVector(1, 0, 0), s.GetOrigin());
            Assert.Equal(2.0, s.Radius, 12);
            // All four points are 2 from (1, 0, 0); four coplanar points give no sphere.
            Assert.False(SphereFactory.MakeSphere(new NVector(0, 0, 0), new NVector(1, 0, 0), new NVector(0, 1, 0), new NVector(1, 1, 0), out _, out _));
        }

        [Fact]
        public void Lines_points_and_planes_from_intersections()
        {
            var xy = new BoundedPlane(new NTransform());
            var xz = new BoundedPlane(Frame(0, 2, 0, 90, 0, 0));   // the plane y = 2
            Assert.True(LineFactory.MakeLine(xy, xz, out var cut, out _));
            // The planes z = 0 and y = 2 meet in a line along X, whose direction sign is not
            // checked; parallel planes give none.
            Assert.Equal(1.0, Math.Abs(cut.GetAxis().x), 12);
            Near(new NVector(0, 2, 0), cut.GetMidPoint());
            Assert.False(LineFactory.MakeLine(xy, xy.MakeOffsetCopy(1.0), out _, out _));

            var yz = new Plane(new NVector(3, 0, 0), new NUnitVector(1, 0, 0));
            Assert.True(PointFactory.MakePoint(xy, xz, yz, out var corner, out _));
            Near(new NVector(3, 2, 0), corner);

            var l1 = new Line(new NVector(0, 0, 0), new NVector(1, 0, 0));
            var l2 = new Line(new NVector(5, 1, 2), new NVector(5, 2, 2));
            Assert.True(LineFactory.MakeLine(l1, l2, out var perp, out _));
            Near(new NVector(5, 0, 0), perp.GetRay().startPoint);
            Assert.Equal(2.0, perp.Length, 12);
            Assert.True(PointFactory.MakePoint(l1, l2, out var crossing, out _));
            // The common perpendicular runs from (5, 0, 0) on the X axis to (5, 0, 2) on the
            // second line, length 2, and its middle (5, 0, 1) is returned for the skew lines.
            Near(new NVector(5, 0, 1), crossing);

            Assert.True(PlaneFactory.MakePlane(xy, (BoundedPlane)xy.MakeOffsetCopy(4.0), false, out var middle, out _));
            // The plane midway between z = 0 and z = 4 is z = 2, so a point at z = 4 is 2 above
            // it.
            Assert.Equal(2.0, middle.EvaluatePoint(new NVector(7, 7, 4)), 12);
        }

        [Fact]
        public void Probe_radius_is_taken_off_along_the_projection_normal()
        {
            var sphere = new Sphere(new NVector(0, 0, 0), 10.0);
            var centre = new NVector(0, 0, 11.0);           // a 1.0 ball touching the outside
            var input = new ProbeOffsetCompensationInput { probeCenter = centre, probeOffset = 1.0, projectionResults = sphere.ProjectPoint(centre) };
            var r = ProbeOffsetHelper.CompensateForProbe(input);
            Assert.Equal(0.0, r.signedDistance, 12);
            // A ball of 1 centred 11 from the centre of a radius 10 sphere touches it: signed
            // distance 0 and contact point (0, 0, 10) along the normal.
            Near(new NVector(0, 0, 10), r.probeSufacePoint);

            input.probeCenter = new NVector(0, 0, 11.5);
            input.projectionResults = sphere.ProjectPoint(input.probeCenter);
            Assert.Equal(0.5, ProbeOffsetHelper.GetDistanceCompensatedForProbe(input), 12);
            var res = ProbeOffsetHelper.CompensateForProbe(input);
            res.ReverseSignedDistance();
            // At 11.5 the gap is 1.5 − 1.0 = 0.5, and ReverseSignedDistance negates it.
            Assert.Equal(-0.5, res.signedDistance, 12);
            Assert.True(sphere.ProjectPointToPrimitiveAndGetSignedDistance(input.probeCenter, 1.0, out var sd));
            Assert.Equal(0.5, sd, 12);
        }
    }
}

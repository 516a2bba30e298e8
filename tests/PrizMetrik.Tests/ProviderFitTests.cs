/*
 * Installs the PrizMetrik fit provider into the process-wide GeomFitProviderInstance slot, then
 * runs the GARSALIA.Fitting.Geometry fit classes on exact points of known shapes. The shapes are a
 * cone, a slot, an ellipse, a torus and a circle, placed in tilted frames. After GuessAndRunFit,
 * GetGeometryFromParams is read back and compared with the shape the points came from. Perp
 * supplies in-plane directions for building points around an axis.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Fitting.Geometry.PrizMetrik;
using GARSALIA.Geometry;
using Xunit;

namespace PrizMetrik.Tests
{
    public class ProviderFitTests
    {
        /// <summary>
        /// Runs once, before the first test of the class. Because the slot is static, every later
        /// test in the same process sees this provider too.
        /// </summary>
        static ProviderFitTests()
        {
            // as the start installs it
            GeomFitProviderInstance.geomFitProvider = GeomFitProviderFactoryPrizMetrik.GetInstance();
        }

        /// <summary>
        /// Returns the direction at the given angle in the plane perpendicular to axis. It mixes
        /// the X and Y axes of a frame whose Z is the axis.
        /// </summary>
        static NVector Perp(NUnitVector axis, double angle)
        {
            var t = new NTransform(new NVector(), axis);
            return t.GetXAxis() * Math.Cos(angle) + t.GetYAxis() * Math.Sin(angle);
        }

        // The job: GARSALIA.Fitting.Geometry's cone fit, handed to the provider, finds apex, axis and angle of points on a tilted 40 degree cone.
        [Fact]
        public void ConeFitReachesProvider()
        {
            var apex = new NVector(1, 2, 3);
            var axis = new NUnitVector(0.1, -0.2, 1);
            // A half angle of 20° gives the included angle of 40 that is asserted. The ring radius
            // at height h is h·tan20°, for example 3.64 at h = 10.
            double tan = Math.Tan(20 * Math.PI / 180);
            var fit = new ConeFit();
            // Three rings at 5, 10 and 15 along the axis, with 12 points each, 30° apart.
            foreach (double h in new[] { 5.0, 10, 15 })
                for (int a = 0; a < 12; a++)
                    fit.points.Add(new FitPoint(apex + axis * h + Perp(axis, a * Math.PI / 6) * (h * tan)));

            Assert.True(fit.GuessAndRunFit());
            var cone = (Cone)fit.GetGeometryFromParams();

            Assert.Equal(40, cone.IncludedAngle, 6);
            Assert.True(cone.Frame.GetTranslation().IsEqualWithinTolerance(apex, 1e-6));
            Assert.Equal(1, cone.Frame.GetZAxis().Dot(axis), 9);
            // The fitted length equals the height of the farthest ring from the apex, 15.
            Assert.Equal(15, cone.Length, 6);
            // The points lie exactly on the cone, so the largest residual must be essentially
            // zero.
            Assert.True(fit.GetFitResults().Max < 1e-6);
        }

        // The job: GARSALIA.Fitting.Geometry's slot fit, handed to the provider, finds a 30 by 8 slot turned in its tilted plane.
        [Fact]
        public void SlotFitReachesProvider()
        {
            // The slot is described in local coordinates and mapped by frame * onto the tilted
            // plane around origin (5,-4,2).
            var frame = new NTransform(new NVector(5, -4, 2), new NUnitVector(0.2, 0.1, 1));
            var fit = new SlotFit();
            // The straight sides: 7 points on each of y = ±4, with x from -11 to 11 in steps of
            // 22/6.
            for (int i = 0; i < 7; i++)
            {
                double x = -11 + 22.0 * i / 6;
                fit.points.Add(new FitPoint(frame * new NVector(x, 4, 0)));
                fit.points.Add(new FitPoint(frame * new NVector(x, -4, 0)));
            }
            // The end arcs: 5 points each on circles of radius 4 centred at x = ±11, spanning
            // ±60°. Length = 22 + 2·4 = 30 and width = 2·4 = 8.
            for (int a = -2; a <= 2; a++)
            {
                double t = a * Math.PI / 6;
                fit.points.Add(new FitPoint(frame * new NVector(11 + 4 * Math.Cos(t), 4 * Math.Sin(t), 0)));
                fit.points.Add(new FitPoint(frame * new NVector(-11 - 4 * Math.Cos(t), 4 * Math.Sin(t), 0)));
            }

            Assert.True(fit.GuessAndRunFit());
            var slot = (Slot)fit.GetGeometryFromParams();

            Assert.Equal(30, slot.Length, 6);
            Assert.Equal(8, slot.Width, 6);
            Assert.True(slot.Frame.GetTranslation().IsEqualWithinTolerance(frame.GetTranslation(), 1e-6));
            // Abs accepts a fitted X axis pointing either way along the slot.
            Assert.Equal(1, Math.Abs(slot.Frame.GetXAxis().Dot(frame.GetXAxis())), 9);
        }

        // The other handed-off fits: ellipse, torus and the minimum circumscribed circle.
        [Fact]
        public void EllipseTorusAndMinCircumscribedCircleReachProvider()
        {
            var frame = new NTransform(new NVector(1, 1, 1), new NUnitVector(0, 0.3, 1));
            var ellipse = new EllipseFit();
            var torus = new TorusFit();
            var circle = new CircleFit { desiredFitType = CircleFit.FitType.MinCircumscribe };
            for (int a = 0; a < 24; a++)
            {
                double t = a * Math.PI / 12;
                ellipse.points.Add(new FitPoint(frame * new NVector(6 * Math.Cos(t), 3 * Math.Sin(t), 0)));
                var ring = new NVector(Math.Cos(t), Math.Sin(t), 0);
                // Each point lies on the tube at angle φ = 3t+1. It sits 10 + 2cos φ out from the
                // centre and 2 sin φ up, so it is exactly 2 from the ring of radius 10.
                torus.points.Add(new FitPoint(frame * (ring * (10 + 2 * Math.Cos(3 * t + 1)) + new NVector(0, 0, 2 * Math.Sin(3 * t + 1)))));
                // a circle of radius 5 with every third point pulled in by 0.1
                circle.points.Add(new FitPoint(frame * (ring * (a % 3 == 0 ? 4.9 : 5))));
            }

            Assert.True(ellipse.GuessAndRunFit());
            var e = (Ellipse)ellipse.GetGeometryFromParams();
            Assert.Equal(6, e.MajorAxis, 5);
            Assert.Equal(3, e.MinorAxis, 5);

            Assert.True(torus.GuessAndRunFit());
            var tor = (Torus)torus.GetGeometryFromParams();
            Assert.Equal(10, tor.MajorRadius, 5);
            Assert.Equal(2, tor.MinorRadius, 5);

            Assert.True(circle.GuessAndRunFit());
            // The smallest circle enclosing all points stays at radius 5. Points pulled in to 4.9
            // lie inside it and do not change it.
            Assert.Equal(5, ((Circle)circle.GetGeometryFromParams()).Radius, 4);
        }
    }
}

/*
 * Composes the GD&T analysis provider from its assembly with System.Composition, then checks what
 * it reports for synthetic features. The tests build their features from exact point sets: a 5 by
 * 5 grid on a plate, or rings of points on a pin. Each test asserts the pass or fail status, the
 * measured deviation, the amount out of tolerance, or the error reported when there are no points.
 * Mm, M and Plate are shared builders for the unit profile, the single measurement points and the
 * plate features.
 */
using System;
using System.Collections.Generic;
using System.Composition.Hosting;
using System.Linq;
using System.Reflection;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using Xunit;

namespace PrizMetrik.Tests
{
    public class GdtEvaluationTests
    {
        // The provider as the start finds it: the [Export] of the GD&T part, composed.
        static readonly IGDTAnalysis Gdt = new ContainerConfiguration()
            .WithAssembly(Assembly.Load("GARSALIA.GDT.PrizMetrik")).CreateContainer().GetExport<IGDTAnalysis>();

        static UnitsProfile Mm => new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Millimeter, AngleUnits = UnitOfAngle.UnitType.Degree };

        static GDTMeasurement M(double x, double y, double z) => new GDTMeasurement { Point = new NVector(x, y, z) };

        /// <summary>
        /// Builds 25 points on the grid x, y in {0, 10, 20, 30, 40}, with z taken from the given
        /// function. The nominal is always the z = 0 plane with a +Z normal, so any tilt or offset
        /// in z shows up as deviation.
        /// </summary>
        static GDTFeature Plate(string name, Func<double, double, double> z) => new GDTFeature
        {
            Name = name,
            Nominal = new Plane(new NTransform(new NVector(0, 0, 0), new NUnitVector(0, 0, 1))),
            Measurements = (from i in Enumerable.Range(0, 5) from j in Enumerable.Range(0, 5) select M(10 * i, 10 * j, z(10 * i, 10 * j))).ToList(),
        };

        // The job: a flatness check of a tilted plate whose points stand 0.02 above and below it, in and out of tolerance.
        [Fact]
        public void FlatnessCheckIsEvaluated()
        {
            // The base plane 5 + 0.01x tilts along x. (x+y) % 20 == 0 alternates like a
            // checkerboard: (0,0) gives +0.02 and (10,0) gives -0.02. The points therefore span
            // 0.04 vertically, and 0.04/√1.0001 measured square to the plane.
            Func<double, double, double> wavy = (x, y) => 5 + 0.01 * x + ((x + y) % 20 == 0 ? 0.02 : -0.02);
            var check = new GDTCheckFlatness { Name = "Flat", Tolerance = 0.05, Features = new List<GDTFeature> { Plate("Top", wavy) } };

            var res = Gdt.EvaluateGDT(check, null, Mm, GDTEvaluationMethods.ASME2009);

            Assert.Equal(GDTResults.Status.Pass, res.OverallStatus);
            // the zone is measured square to the tilted plate
            Assert.Equal(0.04 / Math.Sqrt(1 + 0.01 * 0.01), res.MeasuredDeviation.Value, 9);
            Assert.Equal(0.05, res.AllowedTolerance.Value, 9);

            // The same points against 0.03: the deviation of about 0.039998 exceeds it, so
            // AmountOut is that deviation minus 0.03, about 0.009998.
            check = new GDTCheckFlatness { Name = "Flat", Tolerance = 0.03, Features = new List<GDTFeature> { Plate("Top", wavy) } };
            res = Gdt.EvaluateGDT(check, null, Mm, GDTEvaluationMethods.ASME2009);

            Assert.Equal(GDTResults.Status.Fail, res.OverallStatus);
            Assert.Equal(0.04 / Math.Sqrt(1 + 0.01 * 0.01) - 0.03, res.AmountOut.Value, 9);
        }

        // A pin standing straight up is out of square with a datum plate tilted by 1/1000: 20 mm of axis leans 0.02.
        [Fact]
        public void PerpendicularityIsTakenFromTheActualDatum()
        {
            // Eight points every 45° at radius 3 around (10,10), on five levels from z = 2 to 22.
            // This makes the pin's axis exactly vertical.
            var pin = new GDTFeature
            {
                Name = "Pin",
                Nominal = new Cylinder { Frame = new NTransform(new NVector(10, 10, 0), new NUnitVector(0, 0, 1)), Radius = 3, Length = 25 },
                Measurements = (from h in new[] { 2.0, 7, 12, 17, 22 } from a in Enumerable.Range(0, 8)
                                select M(10 + 3 * Math.Cos(a * Math.PI / 4), 10 + 3 * Math.Sin(a * Math.PI / 4), h)).ToList(),
            };
            // The datum plate rises 0.001 per unit of y, so its normal leans atan(0.001) from Z.
            // Across the 20 mm between the lowest and highest ring, the vertical pin therefore
            // leans 20·sin(atan 0.001), about 0.02.
            var datumA = new GDTDatum { Name = "A", Features = new List<GDTFeature> { Plate("Base", (x, y) => 0.001 * y) } };
            var check = new GDTCheckPerpendicularity
            {
                Name = "Square",
                Tolerance = 0.05,
                Features = new List<GDTFeature> { pin },
                Datums = new List<GDTDatumUse> { new GDTDatumUse { DatumOrder = GDTDatumOrder.Primary, Datum = datumA } },
            };

            var res = Gdt.EvaluateGDT(check, null, Mm, GDTEvaluationMethods.ASME2009);

            Assert.Equal(GDTResults.Status.Pass, res.OverallStatus);
            // Compared to 5 decimals only, looser than the 9 used for flatness.
            Assert.Equal(20 * Math.Sin(Math.Atan(0.001)), res.MeasuredDeviation.Value, 5);
            Assert.NotNull(res.EvalTransform);
        }

        // A simple form check as the cylinder behaviour asks for it: a pin whose middle section is 0.03 fatter.
        [Fact]
        public void SimpleCylindricityCheckGivesTheFormError()
        {
            // Three rings of 12 points each. The middle ring at h = 5 has radius 4.03 and the
            // outer rings 4.0, so the radial band is 0.03.
            var pts = (from h in new[] { 0.0, 5, 10 } from a in Enumerable.Range(0, 12)
                       let r = h == 5 ? 4.03 : 4.0
                       select M(r * Math.Cos(a * Math.PI / 6), r * Math.Sin(a * Math.PI / 6), h)).ToList();
            double result = 0;
            string err = null;

            // Outputs come back through ref. On a false return, err holds the reason, and
            // Assert.True shows it.
            bool ok = Gdt.EvaluateSimpleFormCheck(GDTSimpleFormCheckType.Cylindricity, pts, null, Mm, GDTEvaluationMethods.ASME2009, ref result, ref err);

            Assert.True(ok, err);
            Assert.Equal(0.03, result, 4);
        }

        // Without measurements nothing is evaluated and the reason is given.
        [Fact]
        public void CheckWithoutMeasurementsIsNotEvaluated()
        {
            // The feature has a nominal plane, but its Measurements are never set.
            var check = new GDTCheckFlatness { Name = "Flat", Tolerance = 0.05, Features = new List<GDTFeature> { new GDTFeature { Name = "Top", Nominal = new Plane() } } };

            var res = Gdt.EvaluateGDT(check, null, Mm, GDTEvaluationMethods.ASME2009);

            Assert.Equal(GDTResults.Status.Unknown, res.OverallStatus);
            Assert.False(string.IsNullOrEmpty(res.ErrorMessages));
        }
    }
}

/*
 * Tests that converting GDT checks, datums, size tolerances and results from an inch/degree
 * profile to a millimetre/radian profile multiplies every length by 25.4. They also check that
 * directions, modifiers, zone types and statuses come through unchanged, and that the source
 * objects keep their values. Each test builds a source object, calls Convert and then asserts on
 * both the copy and the original. One test passes a GDTReuseMgr to show that a datum referenced
 * twice is converted into a single shared copy.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using Xunit;

namespace GDT.Tests
{
    public class GdtConversionTests
    {
        /// <summary>
        /// Expression-bodied, so each use builds a fresh profile; the source side is inches with
        /// degrees.
        /// </summary>
        static UnitsProfile Inch => new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Inch, AngleUnits = UnitOfAngle.UnitType.Degree };
        /// <summary>
        /// Target side is millimetres with radians, so the tests also cover an angle-unit change
        /// alongside the length change.
        /// </summary>
        static UnitsProfile Mm => new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Millimeter, AngleUnits = UnitOfAngle.UnitType.Radian };

        // The job: a position check given in inches is carried over to mm; lengths scale, the source stays as it was.
        [Fact]
        public void TruePositionConvertScalesLengthsAndLeavesSource()
        {
            var src = new GDTCheckTruePosition
            {
                Name = "Pos",
                Tolerance = 0.01,
                Mod = GDTMatMod.MMC,
                ZoneType = GDTTruePositionZoneType.Cylindrical,
                ProjectedZone = 0.5,
                Features = new List<GDTFeature> { new GDTFeature { Name = "Hole", Nominal = new Sphere { Radius = 1.0 } } },
            };

            // Convert returns a new object typed as a base class, hence the cast; the source is
            // not modified.
            var mm = (GDTCheckTruePosition)src.Convert(Inch, Mm);

            // Tolerance 0.01 in × 25.4 = 0.254 mm, and ProjectedZone 0.5 in × 25.4 = 12.7 mm.
            Assert.Equal(0.254, mm.Tolerance, 9);
            Assert.Equal(12.7, mm.ProjectedZone.Value, 9);
            Assert.Equal(GDTMatMod.MMC, mm.Mod);
            Assert.Equal(GDTTruePositionZoneType.Cylindrical, mm.ZoneType);
            // Feature geometry is converted too: the sphere radius of 1.0 in becomes 25.4 mm.
            Assert.Equal(25.4, ((Sphere)mm.Features[0].Nominal).Radius, 9);
            // Checking the source to 12 places shows the conversion wrote into a copy rather than
            // the original.
            Assert.Equal(0.01, src.Tolerance, 12);
            Assert.Equal(1.0, ((Sphere)src.Features[0].Nominal).Radius, 12);
        }

        // One datum used twice in a check is copied once and scaled once.
        [Fact]
        public void SharedDatumIsCopiedAndScaledOnce()
        {
            var datum = new GDTDatum { Name = "Plane (A)", Features = new List<GDTFeature> { new GDTFeature { Nominal = new Sphere { Radius = 2.0 } } } };
            var src = new GDTCheckFlatness
            {
                Tolerance = 1.0,
                Datums = new List<GDTDatumUse>
                {
                    new GDTDatumUse { DatumOrder = GDTDatumOrder.Primary, Datum = datum },
                    new GDTDatumUse { DatumOrder = GDTDatumOrder.Secondary, Datum = datum },
                },
            };

            // With a GDTReuseMgr, both datum uses resolve to the same converted datum instead of
            // two separate copies.
            var mm = (GDTCheck)src.Convert(Inch, Mm, new GDTReuseMgr());

            Assert.Same(mm.Datums[0].Datum, mm.Datums[1].Datum);
            Assert.NotSame(datum, mm.Datums[0].Datum);
            // A single scaling gives 2.0 × 25.4 = 50.8; scaling twice would give 1290.32, so this
            // value confirms the shared datum was scaled only once.
            Assert.Equal(50.8, ((Sphere)mm.Datums[0].Datum.Features[0].Nominal).Radius, 9);
            // The datum name survives conversion, so its label still reads "A".
            Assert.Equal("A", GDTDatum.GetDatumLabelFromName(mm.Datums[0].Datum.Name));
        }

        // Orientation checks scale the cross-section length, never the direction; a size dimension scales its nominal and limits.
        [Fact]
        public void OrientationAndDimensionToleranceScale()
        {
            var par = new GDTCheckParallelism { Tolerance = 0.1, Direction = new NUnitVector(0, 0, 1), CrossSectionCriteria = 2.0 };
            var p = (GDTCheckParallelism)par.Convert(Inch, Mm);
            // Cross-section length 2.0 in becomes 50.8 mm, while the direction is a new vector
            // that still has z = 1.
            Assert.Equal(50.8, p.CrossSectionCriteria.Value, 9);
            Assert.Equal(1.0, p.Direction.z, 12);
            Assert.NotSame(par.Direction, p.Direction);

            // Both the nominal and the limits scale: 0.5 → 12.7 and 0.02 → 0.508.
            var dia = new GDTCheckDiameter { Tolerance = new GDTDimensionTolPlusMinus { Nominal = 0.5, Plus = 0.01, Minus = 0.02 } };
            var d = (GDTCheckDiameter)dia.Convert(Inch, Mm);
            var t = (GDTDimensionTolPlusMinus)d.Tolerance;
            Assert.Equal(12.7, t.Nominal, 9);
            Assert.Equal(0.508, t.Minus, 9);
            Assert.Equal(0.5, ((GDTDimensionTolPlusMinus)dia.Tolerance).Nominal, 12);
        }

        // Results carry lengths and translations into the new units; the rotation part is left alone.
        [Fact]
        public void ResultsConvertScalesValuesAndTranslations()
        {
            var r = new GDTResults { OverallStatus = GDTResults.Status.Fail, AllowedTolerance = 0.01, MeasuredDeviation = 0.02, AmountOut = 0.01, EvalTransform = new NTransform() };
            r.EvalTransform.SetTranslation(new NVector(1, 0, 0));

            // MeasuredDeviation 0.02 → 0.508 and translation x 1 → 25.4; the source transform
            // keeps x = 1 and the status stays Fail.
            var mm = r.Convert(Inch, Mm);

            Assert.Equal(0.508, mm.MeasuredDeviation.Value, 9);
            Assert.Equal(25.4, mm.EvalTransform.GetTranslation().x, 9);
            Assert.Equal(1, r.EvalTransform.GetTranslation().x, 12);
            Assert.Equal(GDTResults.Status.Fail, mm.OverallStatus);
        }
    }
}

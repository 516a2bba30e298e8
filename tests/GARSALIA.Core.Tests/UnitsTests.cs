/*
 * Checks unit conversion for length, angle, temperature, pressure and time, the parsing of unit
 * names, value equality of units profiles, tolerance band evaluation and the colour stops a
 * Colorizer draws from a tolerance. Conversions are checked against exact reference factors and by
 * converting there and back.
 */
using GARSALIA.Core;
using Xunit;

namespace GARSALIA.Core.Tests
{
    public class UnitsTests
    {
        [Theory]
        [InlineData(UnitOfLength.UnitType.Inch, UnitOfLength.UnitType.Millimeter, 1.0, 25.4)]
        [InlineData(UnitOfLength.UnitType.Foot, UnitOfLength.UnitType.Inch, 1.0, 12.0)]
        [InlineData(UnitOfLength.UnitType.MilliInch, UnitOfLength.UnitType.Micron, 1.0, 25.4)]
        [InlineData(UnitOfLength.UnitType.Mile, UnitOfLength.UnitType.Kilometer, 1.0, 1.609344)]
        public void Length_converts_and_round_trips(UnitOfLength.UnitType from, UnitOfLength.UnitType to, double v, double expected)
        {
            Assert.Equal(expected, UnitOfLength.Convert(v, from, to), 9);
            // The return trip must restore the input to 12 places, and the double extension must
            // give the same result.
            Assert.Equal(v, UnitOfLength.Convert(UnitOfLength.Convert(v, from, to), to, from), 12);
            Assert.Equal(expected, v.Convert(from, to), 9);
        }

        [Fact]
        public void Unit_names_parse_in_the_spellings_scripts_use_and_unknown_names_do_not()
        {
            // Parsing ignores case and accepts plural spellings.
            Assert.True(UnitOfLength.TryParse("Millimeters", out var mm) && mm == UnitOfLength.UnitType.Millimeter);
            Assert.True(UnitOfLength.TryParse("INCH", out var inch) && inch == UnitOfLength.UnitType.Inch);
            Assert.True(UnitOfAngle.TryParse("Degrees", out var deg) && deg == UnitOfAngle.UnitType.Degree);
            Assert.True(UnitOfAngle.TryParse("Milliradians", out var mrad) && mrad == UnitOfAngle.UnitType.MilliRadians);
            Assert.False(UnitOfLength.TryParse("Furlongs", out _));
        }

        [Fact]
        public void Other_quantities_convert()
        {
            Assert.Equal(180.0, UnitOfAngle.Convert(System.Math.PI, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree), 12);
            Assert.Equal(3600.0, UnitOfAngle.Convert(1.0, UnitOfAngle.UnitType.Degree, UnitOfAngle.UnitType.ArcSeconds), 9);
            // A right angle is 100 gons, a quarter of 400.
            Assert.Equal(100.0, UnitOfAngle.Convert(90.0, UnitOfAngle.UnitType.Degree, UnitOfAngle.UnitType.Gons), 12);
            Assert.Equal(212.0, UnitOfTemperature.Convert(100.0, UnitOfTemperature.UnitType.Celsius, UnitOfTemperature.UnitType.Fahrenheit), 12);
            // -40 is the one reading equal on both scales.
            Assert.Equal(-40.0, UnitOfTemperature.Convert(-40.0, UnitOfTemperature.UnitType.Fahrenheit, UnitOfTemperature.UnitType.Celsius), 12);
            Assert.Equal(760.0, UnitOfPressure.Convert(1.0, UnitOfPressure.UnitType.Atm, UnitOfPressure.UnitType.Torr), 9);
            Assert.Equal(101.325, UnitOfPressure.Convert(1.0, UnitOfPressure.UnitType.Atm, UnitOfPressure.UnitType.Kilopascal), 9);
            Assert.Equal(1500.0, UnitOfTime.Convert(1.5, UnitOfTime.UnitType.Seconds, UnitOfTime.UnitType.Milliseconds), 9);
        }

        [Fact]
        public void Profiles_compare_by_value_and_drive_conversion()
        {
            var inchDeg = new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Inch, AngleUnits = UnitOfAngle.UnitType.Degree };
            var mmRad = new UnitsProfile { LengthUnits = UnitOfLength.UnitType.Millimeter, AngleUnits = UnitOfAngle.UnitType.Radian };
            // == compares field values, so a copy equals its source and comparing with null gives
            // false rather than throwing.
            Assert.True(inchDeg == inchDeg.MakeCopy());
            Assert.True(inchDeg != mmRad);
            Assert.False(inchDeg == null);
            // The profiles choose the units: 2 inches is 50.8 mm and 90 degrees is π/2 radians.
            Assert.Equal(50.8, UnitOfLength.Convert(2.0, inchDeg, mmRad), 9);
            Assert.Equal(System.Math.PI / 2, UnitOfAngle.Convert(90.0, inchDeg, mmRad), 12);
        }

        [Fact]
        public void Tolerance_band_rules()
        {
            var sym = new ToleranceDouble(-0.1);          // sign dropped: band -0.1 .. +0.1
            Assert.False(sym.IsOutsideTolerance(0.1));    // on the bound is inside
            Assert.True(sym.IsOutsideTolerance(0.15));
            // AmountOut is the signed excess past the nearer bound: 0.15 − 0.1 = 0.05, -0.15 gives
            // -0.05, and inside the band it is 0.
            Assert.Equal(0.05, sym.EvaluateAmountOut(0.15), 12);
            Assert.Equal(-0.05, sym.EvaluateAmountOut(-0.15), 12);
            Assert.Equal(0.0, sym.EvaluateAmountOut(0.02));

            var r = sym.EvaluateTolerance(-0.3);
            Assert.Equal(ToleranceDouble.TolResult.BelowLowTol, r.Result);
            // -0.3 lies 0.2 below the low bound of -0.1.
            Assert.Equal(-0.2, r.AmountOut, 12);

            double amt = 0;
            Assert.Equal(ToleranceDouble.TolResult.AboveHighTol, sym.IsOutsideTolerance(0.4, ref amt));
            // The ref overload returns the side and fills in the excess, 0.4 − 0.1 = 0.3.
            Assert.Equal(0.3, amt, 12);

            var highOnly = new ToleranceDoubleHighOnly(0.005);
            // With only a high bound any low value is inside; 0.006 passes the 0.005 bound, and
            // MakeCopy keeps the derived type.
            Assert.False(highOnly.IsOutsideTolerance(-1000));
            Assert.True(highOnly.IsOutsideTolerance(0.006));
            Assert.IsType<ToleranceDoubleHighOnly>(highOnly.MakeCopy());

            var off = new ToleranceDouble { UseHigh = false, UseLow = false };
            // With both bounds off the band is inactive and no value is out.
            Assert.False(off.IsActive());
            Assert.False(off.IsOutsideTolerance(double.MaxValue));
        }

        [Fact]
        public void Colorizer_stops_follow_tolerance_and_colour_bands()
        {
            var tol = new ToleranceDouble(0.1);
            var c = new Colorizer(() => new System.Collections.Generic.List<double> { -0.5, 0.0, 0.3 }, () => tol)
            {
                CurrentStyleType = ColorizerStyleType.TolerancedGoNoGo,
                PercentOfHighTolerance = 300,
            };
            c.UpdateStops();
            Assert.Equal(0.3, c.GetStopFromStopType(ColorizerStopType.HighLimit).Val, 12);
            Assert.Equal(-0.2, c.GetStopFromStopType(ColorizerStopType.LowLimit).Val, 12);
            // In go/no-go style 0.05, within the 0.1 tolerance, shows lime and 0.2, beyond it,
            // shows red.
            Assert.Equal(System.Drawing.Color.Lime.ToArgb(), c.GetColor(0.05).ToArgb());
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), c.GetColor(0.2).ToArgb());
            Assert.True(c.StopsInOrder);

            c.SetStopValTypeFromStopType(ColorizerStopType.LowLimit, StopValDataType.MinError);
            // Taking the low limit from the data's minimum error gives -0.5, the smallest of the
            // three values.
            Assert.Equal(-0.5, c.GetStopFromStopType(ColorizerStopType.LowLimit).Val, 12);
            tol.UseLow = false;
            c.UpdateStops();
            Assert.True(c.GetStopFromStopType(ColorizerStopType.LowTolerance).IgnoreStop);
            // Dropping the low bound marks the low tolerance stop as ignored, and the
            // percent-of-tolerance style is then to be avoided.
            Assert.True(Colorizer.AvoidUsingPercentToleranceType(c));
        }
    }
}

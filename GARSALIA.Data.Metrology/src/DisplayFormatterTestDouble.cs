/*
 * Implements IDisplayFormatter with plain settable properties for rounding, decimal counts and
 * units, and the constructor fills in defaults; DisplayConverter reads the UnitsProfile and
 * decimal counts from it when converting and formatting values.
 */
using System;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class DisplayFormatterTestDouble : IDisplayFormatter
    {
        public MidpointRounding RoundingMode { get; set; }
        public int LengthDecimalsDisplayed { get; set; }
        public int ScaleDecimalsDisplayed { get; set; }
        public int UnitlessDecimalsDisplayed { get; set; }
        public int AngleDecimalsDisplayed { get; set; }
        public int PressureDecimalsDisplayed { get; set; }
        public int TemperatureDecimalsDisplayed { get; set; }
        public int TimeDecimalsDisplayed { get; set; }
        public UnitOfLength.UnitType LengthUnits { get; set; }
        public UnitOfAngle.UnitType AngleUnits { get; set; }
        public UnitOfPressure.UnitType PressureUnits { get; set; }
        public UnitOfTemperature.UnitType TemperatureUnits { get; set; }
        public UnitOfTime.UnitType TimeUnits { get; set; }
        /// <summary>
        /// A new profile is built on every read, so changes made to the returned profile are lost;
        /// set the unit properties instead.
        /// </summary>
        public UnitsProfile UnitsProfile { get { return new UnitsProfile(LengthUnits, AngleUnits, PressureUnits, TemperatureUnits, TimeUnits); } }

        public DisplayFormatterTestDouble()
        {
            // Away-from-zero rounding makes 0.000005 round to 0.00001 at five decimals instead of
            // rounding to even.
            this.RoundingMode = MidpointRounding.AwayFromZero;
            // LengthDecimalsDisplayed is the count DisplayToleranceDoubleLength passes to
            // GetFormattedString, while the angle tolerance class uses AngleDecimalsDisplayed.
            this.LengthDecimalsDisplayed = 5;
            this.ScaleDecimalsDisplayed = 5;
            this.UnitlessDecimalsDisplayed = 5;
            this.AngleDecimalsDisplayed = 5;
            this.PressureDecimalsDisplayed = 5;
            this.TemperatureDecimalsDisplayed = 2;
            this.TimeDecimalsDisplayed = 3;
            // These defaults match the DisplayConverter's default building units (inch, degree,
            // PSI, Fahrenheit, seconds), so with no base units given, conversions run between
            // identical units.
            this.LengthUnits = UnitOfLength.UnitType.Inch;
            this.AngleUnits = UnitOfAngle.UnitType.Degree;
            this.PressureUnits = UnitOfPressure.UnitType.PSI;
            this.TemperatureUnits = UnitOfTemperature.UnitType.Fahrenheit;
            this.TimeUnits = UnitOfTime.UnitType.Seconds;
        }
    }
}

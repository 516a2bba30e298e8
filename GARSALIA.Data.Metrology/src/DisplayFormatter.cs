using System;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Formatter that controls value rounding at display time. 
    /// NOTE that needs for rounding before displaying are pretty few - most cases are for measurement/inspection outputs, so
    /// usually MidpointRounding.AwayFromZero is recommended.
    /// NOTE that this Formatter may also hold the units at which a Display___ value should display - but the Building also needs that
    /// information as well, for it's conversion, so it's vitally important that those information pieces NEVER get separated.
    /// </summary>
    public class DisplayFormatter : IDisplayFormatter
    {
        /// <summary>
        /// The units profile is copied into a new object, not shared, so later unit changes on
        /// either formatter do not affect the other.
        /// </summary>
        public DisplayFormatter(IDisplayFormatter copyFrom)
        {
            this.RoundingMode = copyFrom.RoundingMode;
            this.LengthDecimalsDisplayed = copyFrom.LengthDecimalsDisplayed;
            this.UnitlessDecimalsDisplayed = copyFrom.UnitlessDecimalsDisplayed;
            this.ScaleDecimalsDisplayed = copyFrom.ScaleDecimalsDisplayed;
            this.AngleDecimalsDisplayed = copyFrom.AngleDecimalsDisplayed;
            this.PressureDecimalsDisplayed = copyFrom.PressureDecimalsDisplayed;
            this.TemperatureDecimalsDisplayed = copyFrom.TemperatureDecimalsDisplayed;
            this.TimeDecimalsDisplayed = copyFrom.TimeDecimalsDisplayed;
            this.UnitsProfile = new UnitsProfile(copyFrom.UnitsProfile);
        }

        public MidpointRounding RoundingMode { get; set; }
        public int LengthDecimalsDisplayed { get; set; }
        public int UnitlessDecimalsDisplayed { get; set; }
        public int ScaleDecimalsDisplayed { get; set; }
        public int AngleDecimalsDisplayed { get; set; }
        public int PressureDecimalsDisplayed { get; set; }
        public int TemperatureDecimalsDisplayed { get; set; }
        public int TimeDecimalsDisplayed { get; set; }
        /// <summary>
        /// The unit properties read and write through UnitsProfile, so they and the profile can
        /// never disagree.
        /// </summary>
        public UnitOfLength.UnitType LengthUnits { get { return this.UnitsProfile.LengthUnits; } set { this.UnitsProfile.LengthUnits = value; } }
        public UnitOfAngle.UnitType AngleUnits { get { return this.UnitsProfile.AngleUnits; } set { this.UnitsProfile.AngleUnits = value; } }
        public UnitOfPressure.UnitType PressureUnits { get { return this.UnitsProfile.PressureUnits; } set { this.UnitsProfile.PressureUnits = value; } }
        public UnitOfTemperature.UnitType TemperatureUnits { get { return this.UnitsProfile.TemperatureUnits; } set { this.UnitsProfile.TemperatureUnits = value; } }
        public UnitOfTime.UnitType TimeUnits { get { return this.UnitsProfile.TimeUnits; } set { this.UnitsProfile.TimeUnits = value; } }
        /// <summary>
        /// This is get-only and set only in the constructor; callers change units by mutating this
        /// profile, and every unit property and every converter using this formatter sees the
        /// change.
        /// </summary>
        public UnitsProfile UnitsProfile { get; }
    }
}

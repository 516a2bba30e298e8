/*
 * Declares display-format settings: a decimal count and a unit type for length, angle, pressure,
 * temperature and time; decimal counts for unitless and scale values; a midpoint rounding mode;
 * and a read-only UnitsProfile.
 */
using System;
using System.Xml.Serialization;

using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    public interface IDisplayFormatter
    {
        /// <summary>
        /// Uses System.MidpointRounding, which decides how a value lying exactly halfway between
        /// two roundings is rounded.
        /// </summary>
        MidpointRounding RoundingMode { get; set; }
        int LengthDecimalsDisplayed { get; set; }
        int UnitlessDecimalsDisplayed { get; set; }
        int ScaleDecimalsDisplayed { get; set; }
        int AngleDecimalsDisplayed { get; set; }
        int PressureDecimalsDisplayed { get; set; }
        int TemperatureDecimalsDisplayed { get; set; }
        int TimeDecimalsDisplayed { get; set; }
        UnitOfLength.UnitType LengthUnits { get; set; }
        UnitOfAngle.UnitType AngleUnits { get; set; }
        UnitOfPressure.UnitType PressureUnits { get; set; }
        UnitOfTemperature.UnitType TemperatureUnits { get; set; }
        UnitOfTime.UnitType TimeUnits { get; set; }
        UnitsProfile UnitsProfile { get; }
    }
}

/*
 * Groups the enums that name measurement units, unit systems and unit categories. Most unit
 * members carry a DescriptionAttribute from System.ComponentModel whose text is the display
 * symbol, such as "[mm/s]", which can be read by reflection. No member has an explicit value, so
 * each one takes its declaration position counted from zero.
 */
using System;
using System.ComponentModel;

namespace LanreFen.FennoVan.Core.Math.Units
{
    /// <summary>
    /// Linear elasticity is given as displacement per newton-meter, in millimeters, meters or
    /// inches.
    /// </summary>
    public enum LinearElasticityUnits
    {
        [Description("[mm/Nm]")]
        MillimeterPerNewtonMeter,
        [Description("[m/Nm]")]
        MeterPerNewtonMeter,
        [Description("[in/Nm]")]
        InchPerNewtonMeter,
    }

    public enum MassUnits
    {
        [Description("[g]")]
        Gramm,
        [Description("[kg]")]
        KiloGramm
    }

    /// <summary>
    /// Decimals treats the value as a plain fraction, so 0.25 under Decimals is the same share as
    /// 25 under Percent.
    /// </summary>
    public enum PercentageUnits
    {
        /// <summary>When [%] is regarded as [-]</summary>
        [Description("[-]")]
        Decimals,

        [Description("[%]")]
        Percent
    }

    public enum PressureUnits
    {
        [Description("N/m2")]
        Pascal,
    }

    public enum TemperatureUnits
    {
        [Description("[°C]")]
        Celsisus,

        [Description("[°F]")]
        Fahrenheit,

        [Description("[°K]")]
        Kelvin,
    }

    public enum TimeUnits
    {
        [Description("[ms]")]
        Millisecond,

        [Description("[s]")]
        Second,

        [Description("[min]")]
        Minute,

        [Description("[h]")]
        Hour,
    }

    /// <summary>
    /// Angular deflection per newton-meter: one rad/Nm equals about 57.3 °/Nm, because one radian
    /// is 180/π degrees.
    /// </summary>
    public enum TorsionalElasticityUnits
    {
        [Description("[rad/Nm]")]
        RadianPerNewtonMeter,
        [Description("[°/Nm]")]
        DegreePerNewtonMeter,
    }

    public enum UnitMode
    {
        [Description("Metric")]
        Metric,

        [Description("Imperial")]
        Imperial,

        [Description("Custom")]
        Custom
    }

    /// <summary>
    /// None is the zero member, so an unset UnitType field defaults to None.
    /// </summary>
    public enum UnitType
    {
        None,

        /// <summary>RX length units</summary>
        Length,

        /// <summary>RX force units</summary>
        Force,

        /// <summary>RX velocity units</summary>
        Velocity,

        /// <summary>RX acceleration units</summary>
        Acceleration,

        /// <summary>RX percentage units</summary>
        Percentage,

        /// <summary>RX angle units</summary>
        Angle,

        /// <summary>RX angular velocity units</summary>
        AngularVelocity,

        /// <summary>RX angular acceleration units</summary>
        AngularAcceleration,

        Time,

        Mass,

        TorsionalElasticity,

        LinearElasticity,

        Temperature,

        Frequency,

        Currency,

        Pressure,
    }

    /// <summary>
    /// Values follow declaration order, so KilometerPerHour is 4 here, and inserting a member
    /// earlier in the list shifts every later value.
    /// </summary>
    public enum VelocityUnits
    {
        [Description("[mm/s]")]
        MillimeterPerSecond,
        [Description("[m/s]")]
        MeterPerSecond,
        [Description("[in/s]")]
        InchPerSecond,
        [Description("[yd/s]")]
        YardsPerSecond,
        [Description("[km/h]")]
        KilometerPerHour,
    }
}

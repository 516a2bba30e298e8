/*
 * Unit system contract: a mode, one selectable unit per physical quantity, conversion in both
 * directions, and a change event.
 */
using System;
using LanreFen.FennoVan.Core.Math.Units;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IUnitSystem
    {
        event EventHandler UnitSystemChanged;

        UnitMode Mode { get; set; }

        /// <summary>
        /// Each unit property takes a member of the matching enum, such as LengthUnits for lengths.
        /// </summary>
        LengthUnits LengthUnit { get; set; }
        ForceUnits ForceUnit { get; set; }
        VelocityUnits VelocityUnit { get; set; }
        AccelerationUnits AccelerationUnit { get; set; }
        PercentageUnits PercentageUnit { get; set; }
        AngleUnits AngleUnit { get; set; }
        AngularVelocityUnits AngularVelocityUnit { get; set; }
        AngularAccelerationUnits AngularAccelerationUnit { get; set; }
        TimeUnits TimeUnit { get; set; }
        MassUnits MassUnit { get; set; }
        TorsionalElasticityUnits TorsionalElasticityUnit { get; set; }
        LinearElasticityUnits LinearElasticityUnit { get; set; }
        TemperatureUnits TemperatureUnit { get; set; }
        FrequencyUnits FrequencyUnit { get; set; }
        PressureUnits PressureUnit { get; set; }
        CurrencyUnits CurrencyUnit { get; set; }

        /// <summary>
        /// Convert and ConvertBack are the two directions for one UnitType; pass the same type to
        /// both in a round trip.
        /// </summary>
        double Convert(double value, UnitType type);
        double ConvertBack(double value, UnitType type);
    }
}

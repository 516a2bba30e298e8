using System;
using System.ComponentModel;
using System.Reflection;
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Math.Units
{
    /// <summary>
    /// A value held in internal units and shown in the unit the unit system selects for its kind.
    /// </summary>
    [Serializable]
    public abstract class UnitValue : IUnitValue
    {
        /// <summary>
        /// Kept by reference, so Value and Unit follow later changes to the unit system.
        /// </summary>
        private readonly IUnitSystem _units;
        private readonly UnitType _type;

        protected UnitValue(double rawValue, IUnitSystem units, UnitType type)
        {
            RawValue = rawValue;
            _units = units;
            _type = type;
        }

        public double RawValue { get; private set; }

        public double Value
        {
            get => _units.Convert(RawValue, _type);
            // The value set is read in the shown unit; RawValue always stays internal.
            set => RawValue = _units.ConvertBack(value, _type);
        }

        public string Unit => Describe(UnitEnumValue());

        protected abstract Enum UnitEnumValue();

        protected IUnitSystem Units => _units;

        private static string Describe(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            // Uses the Description attribute text when the member has one, otherwise the member
            // name.
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }

        /// <summary>
        /// Shown in the unit selected at the time of the call.
        /// </summary>
        public override string ToString() => $"{Value} {Unit}";
    }

    /// <summary>An angle (internally radians).</summary>
    [Serializable]
    public class Angle : UnitValue
    {
        public Angle(double radians, IUnitSystem units) : base(radians, units, UnitType.Angle) { }

        protected override Enum UnitEnumValue() => Units.AngleUnit;
    }

    /// <summary>A length (internally millimetres).</summary>
    [Serializable]
    public class Length : UnitValue
    {
        public Length(double millimetres, IUnitSystem units) : base(millimetres, units, UnitType.Length) { }

        protected override Enum UnitEnumValue() => Units.LengthUnit;
    }
}

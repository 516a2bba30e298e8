using System;
using System.Collections.Generic;

namespace GARSALIA.Core
{
    /// <summary>
    /// Length units and conversion between them. Factors are metres per unit.
    /// The member order matters: callers test "metric" as the range after Inch up to Millimeter.
    /// </summary>
    public static class UnitOfLength
    {
        public enum UnitType
        {
            Inch,
            Meter,
            Centimeter,
            Millimeter,
            Foot,
            Micron,
            Kilometer,
            Point,
            Pica,
            Yard,
            Mile,
            MilliInch,
            /// <summary>Feet-and-inches display; values are held in inches.</summary>
            FootInch,
            Nanometer,
            Picometer,
        }

        private static readonly Dictionary<UnitType, double> MetersPerUnit = new Dictionary<UnitType, double>
        {
            { UnitType.Inch, 0.0254 },
            { UnitType.Meter, 1.0 },
            { UnitType.Centimeter, 0.01 },
            { UnitType.Millimeter, 0.001 },
            { UnitType.Foot, 0.3048 },
            { UnitType.Micron, 1e-6 },
            { UnitType.Kilometer, 1000.0 },
            { UnitType.Point, 0.0254 / 72.0 },
            { UnitType.Pica, 0.0254 / 6.0 },
            { UnitType.Yard, 0.9144 },
            { UnitType.Mile, 1609.344 },
            { UnitType.MilliInch, 0.0254e-3 },
            { UnitType.FootInch, 0.0254 },
            { UnitType.Nanometer, 1e-9 },
            { UnitType.Picometer, 1e-12 },
        };

        /// <summary>The other spellings the program and its scripts use for the units.</summary>
        private static readonly Dictionary<string, UnitType> OtherNames = new Dictionary<string, UnitType>(StringComparer.OrdinalIgnoreCase)
        {
            { "Inches", UnitType.Inch }, { "Meters", UnitType.Meter }, { "Metre", UnitType.Meter }, { "m", UnitType.Meter },
            { "Centimeters", UnitType.Centimeter }, { "cm", UnitType.Centimeter }, { "Millimeters", UnitType.Millimeter },
            { "Milimeters", UnitType.Millimeter }, { "mm", UnitType.Millimeter }, { "enumUnitMillimeter", UnitType.Millimeter },
            { "Feet", UnitType.Foot }, { "Microns", UnitType.Micron }, { "Mil", UnitType.MilliInch },
            { "Nanometers", UnitType.Nanometer }, { "Picometers", UnitType.Picometer },
        };

        /// <summary>A unit by its member name in any case ("Millimeter", "INCH") or by another spelling ("Millimeters", "mm").</summary>
        public static bool TryParse(string name, out UnitType unit)
        {
            return Enum.TryParse(name, true, out unit) || OtherNames.TryGetValue(name ?? "", out unit);
        }

        /// <summary>Factor f with value_in_to = value_in_from * f.</summary>
        public static double GetConversionFactor(UnitType from, UnitType to)
        {
            if (from == to) return 1.0;
            return MetersPerUnit[from] / MetersPerUnit[to];
        }

        public static double GetConversionFactor(UnitsProfile from, UnitsProfile to)
        {
            return GetConversionFactor(from.LengthUnits, to.LengthUnits);
        }

        public static double Convert(double value, UnitType from, UnitType to)
        {
            if (from == to) return value;
            return value * GetConversionFactor(from, to);
        }

        public static double Convert(double value, UnitsProfile from, UnitsProfile to)
        {
            return Convert(value, from.LengthUnits, to.LengthUnits);
        }
    }
}

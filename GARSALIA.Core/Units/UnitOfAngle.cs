using System;
using System.Collections.Generic;

namespace GARSALIA.Core
{
    /// <summary>
    /// Angle units and conversion between them. Factors are radians per unit.
    /// </summary>
    public static class UnitOfAngle
    {
        public enum UnitType
        {
            Degree,
            Radian,
            Gons,
            MilliRadians,
            ArcMinutes,
            ArcSeconds,
        }

        private static readonly Dictionary<UnitType, double> RadiansPerUnit = new Dictionary<UnitType, double>
        {
            { UnitType.Degree, Math.PI / 180.0 },
            { UnitType.Radian, 1.0 },
            { UnitType.Gons, Math.PI / 200.0 },
            { UnitType.MilliRadians, 1e-3 },
            { UnitType.ArcMinutes, Math.PI / (180.0 * 60.0) },
            { UnitType.ArcSeconds, Math.PI / (180.0 * 3600.0) },
        };

        /// <summary>The other spellings the program and its scripts use for the units.</summary>
        private static readonly Dictionary<string, UnitType> OtherNames = new Dictionary<string, UnitType>(StringComparer.OrdinalIgnoreCase)
        {
            { "Degrees", UnitType.Degree }, { "Deg", UnitType.Degree }, { "Radians", UnitType.Radian }, { "Rad", UnitType.Radian },
            { "Grad", UnitType.Gons }, { "MRAD", UnitType.MilliRadians }, { "Min", UnitType.ArcMinutes }, { "Sec", UnitType.ArcSeconds },
            { "ARCSEC", UnitType.ArcSeconds },
        };

        /// <summary>A unit by its member name in any case ("Degree", "Milliradians") or by another spelling ("Degrees", "Deg").</summary>
        public static bool TryParse(string name, out UnitType unit)
        {
            return Enum.TryParse(name, true, out unit) || OtherNames.TryGetValue(name ?? "", out unit);
        }

        /// <summary>Factor f with value_in_to = value_in_from * f.</summary>
        public static double GetConversionFactor(UnitType from, UnitType to)
        {
            if (from == to) return 1.0;
            return RadiansPerUnit[from] / RadiansPerUnit[to];
        }

        public static double GetConversionFactor(UnitsProfile from, UnitsProfile to)
        {
            return GetConversionFactor(from.AngleUnits, to.AngleUnits);
        }

        public static double Convert(double value, UnitType from, UnitType to)
        {
            if (from == to) return value;
            return value * GetConversionFactor(from, to);
        }

        public static double Convert(double value, UnitsProfile from, UnitsProfile to)
        {
            return Convert(value, from.AngleUnits, to.AngleUnits);
        }
    }
}

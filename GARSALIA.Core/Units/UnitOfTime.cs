/*
 * Converts time values by going through seconds. GetConversionFactor divides the seconds-per-unit
 * entries of two units, and Convert multiplies a value by that factor, taking the units directly
 * or from two profiles' TimeUnits.
 */
using System;
using System.Collections.Generic;

namespace GARSALIA.Core
{
    /// <summary>
    /// Time units and conversion between them. Factors are seconds per unit.
    /// </summary>
    public static class UnitOfTime
    {
        public enum UnitType
        {
            Seconds,
            Milliseconds,
            Minutes,
        }

        private static readonly Dictionary<UnitType, double> SecondsPerUnit = new Dictionary<UnitType, double>
        {
            { UnitType.Seconds, 1.0 },
            { UnitType.Milliseconds, 1e-3 },
            { UnitType.Minutes, 60.0 },
        };

        public static double GetConversionFactor(UnitType from, UnitType to)
        {
            if (from == to) return 1.0;
            // Example: Minutes to Milliseconds is 60 / 1e-3 = 60000, so 1.5 minutes becomes 90000
            // ms.
            return SecondsPerUnit[from] / SecondsPerUnit[to];
        }

        public static double Convert(double value, UnitType from, UnitType to)
        {
            if (from == to) return value;
            return value * GetConversionFactor(from, to);
        }

        public static double Convert(double value, UnitsProfile from, UnitsProfile to)
        {
            return Convert(value, from.TimeUnits, to.TimeUnits);
        }
    }
}

/*
 * Converts pressure values by going through pascals. Each unit's pascals-per-unit factor sits in
 * one table, GetConversionFactor divides two of those factors, and Convert scales a value by the
 * result. The units come either directly or from the PressureUnits of two UnitsProfile objects.
 */
using System;
using System.Collections.Generic;

namespace GARSALIA.Core
{
    /// <summary>
    /// Pressure units and conversion between them. Factors are pascals per unit.
    /// </summary>
    public static class UnitOfPressure
    {
        public enum UnitType
        {
            PSI,
            /// <summary>
            /// Shares the PSI factor, so converting between PSI and PsiAbsolute gives a factor of 1
            /// and adds no atmospheric offset.
            /// </summary>
            PsiAbsolute,
            Bar,
            MilliBar,
            Pascal,
            Kilopascal,
            Atm,
            Torr,
            MillimetersOfMercury,
            InchesOfMercury,
            InchesOfWater,
        }

        /// <summary>
        /// Every UnitType member has an entry here; a member missing from this table would make the
        /// dictionary indexer in GetConversionFactor throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<UnitType, double> PascalsPerUnit = new Dictionary<UnitType, double>
        {
            { UnitType.PSI, 6894.757293168 },
            { UnitType.PsiAbsolute, 6894.757293168 },
            { UnitType.Bar, 1e5 },
            { UnitType.MilliBar, 100.0 },
            { UnitType.Pascal, 1.0 },
            { UnitType.Kilopascal, 1000.0 },
            { UnitType.Atm, 101325.0 },
            { UnitType.Torr, 101325.0 / 760.0 },
            { UnitType.MillimetersOfMercury, 133.322387415 },
            { UnitType.InchesOfMercury, 3386.389 },
            { UnitType.InchesOfWater, 249.08891 },
        };

        public static double GetConversionFactor(UnitType from, UnitType to)
        {
            if (from == to) return 1.0;
            // Divides the source factor by the target one. For example, Bar to PSI is 1e5 /
            // 6894.757293168, about 14.5038, so 2 bar becomes about 29.0 PSI.
            return PascalsPerUnit[from] / PascalsPerUnit[to];
        }

        public static double Convert(double value, UnitType from, UnitType to)
        {
            if (from == to) return value;
            return value * GetConversionFactor(from, to);
        }

        public static double Convert(double value, UnitsProfile from, UnitsProfile to)
        {
            // Reads only PressureUnits from each profile; a null profile throws
            // NullReferenceException here.
            return Convert(value, from.PressureUnits, to.PressureUnits);
        }
    }
}

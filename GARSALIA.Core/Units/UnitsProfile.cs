/*
 * Bundles one choice each of length, angle, temperature, pressure and time units; the unit
 * classes' Convert overloads read these to pick the source and target units. Profiles are mutable
 * but compared by value: Equals, GetHashCode and the == and != operators all look at the five unit
 * properties. Copies are made property by property through Set.
 */
using System;

namespace GARSALIA.Core
{
    /// <summary>
    /// The set of units one side (display, instrument, file, library) works in.
    /// Two profiles are equal when all their units are equal.
    /// </summary>
    [Serializable]
    public class UnitsProfile
    {
        /// <summary>
        /// A default-constructed profile is inch, degree, Fahrenheit, PSI and seconds.
        /// </summary>
        public UnitOfLength.UnitType LengthUnits { get; set; } = UnitOfLength.UnitType.Inch;
        public UnitOfAngle.UnitType AngleUnits { get; set; } = UnitOfAngle.UnitType.Degree;
        public UnitOfTemperature.UnitType TemperatureUnits { get; set; } = UnitOfTemperature.UnitType.Fahrenheit;
        public UnitOfPressure.UnitType PressureUnits { get; set; } = UnitOfPressure.UnitType.PSI;
        public UnitOfTime.UnitType TimeUnits { get; set; } = UnitOfTime.UnitType.Seconds;

        public UnitsProfile()
        {
        }

        /// <summary>
        /// The parameters take pressure before temperature, unlike the property order, so
        /// positional callers must pass them in this order.
        /// </summary>
        public UnitsProfile(UnitOfLength.UnitType lengthUnits, UnitOfAngle.UnitType angleUnits,
            UnitOfPressure.UnitType pressureUnits, UnitOfTemperature.UnitType temperatureUnits, UnitOfTime.UnitType timeUnits)
        {
            LengthUnits = lengthUnits;
            AngleUnits = angleUnits;
            PressureUnits = pressureUnits;
            TemperatureUnits = temperatureUnits;
            TimeUnits = timeUnits;
        }

        public UnitsProfile(UnitsProfile source)
        {
            // A null source throws NullReferenceException inside Set.
            Set(source);
        }

        private void Set(UnitsProfile source)
        {
            LengthUnits = source.LengthUnits;
            AngleUnits = source.AngleUnits;
            TemperatureUnits = source.TemperatureUnits;
            PressureUnits = source.PressureUnits;
            TimeUnits = source.TimeUnits;
        }

        public UnitsProfile MakeCopy()
        {
            return new UnitsProfile(this);
        }

        public override bool Equals(object obj)
        {
            var other = obj as UnitsProfile;
            if (other is null) return false;
            return LengthUnits == other.LengthUnits && AngleUnits == other.AngleUnits &&
                   TemperatureUnits == other.TemperatureUnits && PressureUnits == other.PressureUnits &&
                   TimeUnits == other.TimeUnits;
        }

        public override int GetHashCode()
        {
            // Combines the five enum values with the multiplier 31, so profiles that compare Equal
            // always give the same hash.
            return ((((int)LengthUnits * 31 + (int)AngleUnits) * 31 + (int)TemperatureUnits) * 31 + (int)PressureUnits) * 31 + (int)TimeUnits;
        }

        public static bool operator ==(UnitsProfile a, UnitsProfile b)
        {
            // Checking references first makes two nulls equal. One null and one non-null profile
            // are unequal without ever calling Equals.
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.Equals(b);
        }

        public static bool operator !=(UnitsProfile a, UnitsProfile b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return $"{LengthUnits}, {AngleUnits}, {TemperatureUnits}, {PressureUnits}, {TimeUnits}";
        }
    }
}

using System;

namespace GARSALIA.Core
{
    /// <summary>
    /// Temperature units. The scales have different zeros, so conversion is affine, not a factor.
    /// </summary>
    public static class UnitOfTemperature
    {
        public enum UnitType
        {
            Fahrenheit,
            Celsius,
        }

        public static double Convert(double value, UnitType from, UnitType to)
        {
            if (from == to) return value;
            if (from == UnitType.Celsius) return value * 9.0 / 5.0 + 32.0;
            return (value - 32.0) * 5.0 / 9.0;
        }

        public static double Convert(double value, UnitsProfile from, UnitsProfile to)
        {
            return Convert(value, from.TemperatureUnits, to.TemperatureUnits);
        }
    }
}

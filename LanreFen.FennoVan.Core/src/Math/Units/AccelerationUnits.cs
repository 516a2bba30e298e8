/*
 * Acceleration units; each Description holds the bracketed symbol, and millimetres per second
 * squared is zero, the default.
 */
using System.ComponentModel;

namespace LanreFen.FennoVan.Core.Math.Units
{
    public enum AccelerationUnits
    {
        [Description("[mm/s²]")] MillimeterPerSecondSquare,
        [Description("[m/s²]")] MeterPerSecondSquare,
        [Description("[in/s²]")] InchPerSecondSquare,
        [Description("[yd/s²]")] YardsPerSecondSquare,
        [Description("[km/h²]")] KilometersPerHourSquare
    }
}

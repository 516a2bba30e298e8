/*
 * Length units with bracketed symbol descriptions; Micrometer is zero, so an unset unit means
 * micrometres, not millimetres.
 */
using System.ComponentModel;

namespace LanreFen.FennoVan.Core.Math.Units
{
    public enum LengthUnits
    {
        [Description("[μm]")] Micrometer,
        [Description("[mm]")] Millimeter,
        [Description("[cm]")] Centimeter,
        [Description("[m]")] Meter,
        [Description("[in]")] Inch,
        [Description("[yd]")] Yards
    }
}

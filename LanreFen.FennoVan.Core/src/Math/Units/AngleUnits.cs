/*
 * Angle units; Radian is zero, so unset angles mean radians.
 */
using System.ComponentModel;

namespace LanreFen.FennoVan.Core.Math.Units
{
    public enum AngleUnits
    {
        [Description("[rad]")] Radian,
        [Description("[°]")] Degree
    }
}

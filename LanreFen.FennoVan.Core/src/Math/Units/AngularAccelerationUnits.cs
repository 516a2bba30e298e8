/*
 * Angular acceleration units with symbol descriptions; radians per second squared is the default.
 */
using System.ComponentModel;

namespace LanreFen.FennoVan.Core.Math.Units
{
    public enum AngularAccelerationUnits
    {
        [Description("[rad/s²]")] RadianPerSecondSquare,
        [Description("[°/s²]")] DegreePerSecondSquare
    }
}

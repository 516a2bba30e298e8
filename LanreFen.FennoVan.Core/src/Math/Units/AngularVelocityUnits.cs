/*
 * Angular velocity units with symbol text; radians per second is the default.
 */
using System.ComponentModel;

namespace LanreFen.FennoVan.Core.Math.Units
{
    public enum AngularVelocityUnits
    {
        [Description("[rad/s]")] RadianPerSecond,
        [Description("[°/s]")] DegreePerSecond
    }
}

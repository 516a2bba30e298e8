/*
 * Force units with bracketed symbols; MilliNewton is zero and therefore the default.
 */
using System.ComponentModel;

namespace LanreFen.FennoVan.Core.Math.Units
{
    public enum ForceUnits
    {
        [Description("[mN]")] MilliNewton,
        [Description("[N]")] Newton,
        [Description("[kN]")] KiloNewton,
        [Description("[MN]")] MegaNewton
    }
}

/*
 * Frequency units with a single member, Hertz, described as [1/s].
 */
using System.ComponentModel;

namespace LanreFen.FennoVan.Core.Math.Units
{
    public enum FrequencyUnits
    {
        [Description("[1/s]")] Hertz
    }
}

/*
 * Currency units whose descriptions hold the symbols; Dollar is the default.
 */
using System.ComponentModel;

namespace LanreFen.FennoVan.Core.Math.Units
{
    public enum CurrencyUnits
    {
        [Description("$")] Dollar,
        [Description("€")] Euro
    }
}

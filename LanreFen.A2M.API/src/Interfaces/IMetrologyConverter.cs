using FennoVan.Core.Data;
using LanreFen.A2M.API.Model;

namespace LanreFen.A2M.API.Interfaces
{
    /// <summary>
    /// Interface for converting <see cref="Item"/>s to <see cref="MetrologyItem"/>s.
    /// </summary>
    public interface IMetrologyConverter
    {
        /// <summary>
        /// Attempts to convert a <see cref="Item"/> to a <see cref="MetrologyItem"/>.
        /// </summary>
        /// <returns>
        /// True if the <see cref="Item"/> had <see cref="MetrologyItem"/> as a dependency; otherwise, false.
        /// </returns>
        bool TryConvert(Item dataItem, out MetrologyItem metrologyItem);
    }
}

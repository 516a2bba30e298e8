using System.Collections.Generic;

using UI.Interfaces.Data;
using UI.Interfaces.UI;

using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Dialogs
{
    /// <summary>
    /// Dialog service for extracting many geometries from CAD
    /// </summary>
    public interface IExtractManyGeometriesFromCAD : IViewBoss
    {
        /// <summary>
        /// Sets the cad toys to display
        /// </summary>
        /// <param name="cadToys">CadToys to show</param>
        void SetCadToys(IEnumerable<CADToy> cadToys);
    }
}

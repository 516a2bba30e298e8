using System.Collections.Generic;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Facade;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.Graphics3D.Views
{
    /// <summary>
    /// A toy picked in the graphics can stand for several items (a construction, its nominal and
    /// its actual). The pane's right-click menu then offers one submenu per item.
    /// </summary>
    internal static class AmbiguousToys
    {
        /// <summary>The items the picked toy stands for, or an empty list when it stands for itself only.</summary>
        public static List<IToyViewModel> GetAmbiguousToys(this IToyViewModel toyVm)
        {
            var options = new List<IToyViewModel>();
            if (toyVm?.GetToy() is MetrologyBuildingToy)
                AmbiguityResolver.GetOptionsForSelection(toyVm, ref options, SelectionSource.GraphicsPane, AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions, _ => true);
            return options.Count > 1 ? options : new List<IToyViewModel>();
        }
    }
}

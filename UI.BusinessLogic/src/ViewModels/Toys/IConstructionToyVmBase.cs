/*
 * Construction toy view model contract exposing actual and nominal toys, a settable temporary CAD
 * marker and a selectable geometry type; it also declares the six-member WatchWindowComponent
 * enum.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.InstrumentInterfaces;

namespace UI.BusinessLogic.ViewModels.Toys
{
    public interface IConstructionToyVmBase : IToyViewModel, IExposeToy
    {
        IToyViewModel ActualToy { get; }
        IToyViewModel NominalToy { get;  }

        LocationOnCADMarker TemporaryCadMarker { get; set; }

        void UpdateShouldAlwaysSkipInActionsPanel();

        SelectableValue<SwappableBehavior> GeometryType {  get; }
    }

    public enum WatchWindowComponent
    {
        X,
        Y,
        Z,
        Mag,
        R,
        Theta
    }
}

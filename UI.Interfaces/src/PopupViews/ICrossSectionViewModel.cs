using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.Interfaces.PopupViews
{
    /// <summary>
    /// A pane showing one cut of a cross-section analysis (UI.Graphics3D.ViewModels.CrossSectionViewModel),
    /// kept by the cross-section cut views manager.
    /// </summary>
    public interface ICrossSectionViewModel : IGarsaliaViewModel, IRefreshable
    {
        CrossSectionCutToy CrossSectionCutToy { get; }
        IFacade Facade { get; }
        void SetToy(CrossSectionCutToy newToy);
        void UpdateCamera();
    }
}

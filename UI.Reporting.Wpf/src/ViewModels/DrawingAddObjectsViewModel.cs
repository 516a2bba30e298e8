/*
 * Drives the dialog that picks toys to add to a drawing, reusing the shared tree selection view.
 * The tree starts at the facade's root, which must be a CubbyViewModel for the cast to succeed.
 * The chosen items become one AddDrawingItemCommand for the drawing's own toy, which is handed to
 * the drawing window to add and select, and then the dialog closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using UI.Interfaces.Settings;
using UI.Localization;
using UI.Reporting.Reports;

namespace UI.Reporting.Wpf.ViewModels
{
    public class DrawingAddObjectsViewModel : DrawingTreeSelectBaseViewModel
    {
        private readonly DrawingWindowViewModel _drawingWindowViewModel;

        public DrawingAddObjectsViewModel(IFacade facade, DrawingWindowViewModel drawingWindowViewModel) : base(facade, (CubbyViewModel)facade.Root)
        {
            _drawingWindowViewModel = drawingWindowViewModel;
        }

        public override string WindowName => Strings.Drawing_Add_Objects;

        public override string MatchingViewOverride => "DrawingTreeSelectView";

        protected override bool IsSelectable(ToyViewModelWrapper tvm)
        {
            // Drawing toys are excluded, and any other toy is offered only when the report
            // provider factory can build a provider for it.
            return !(tvm.TargetToyViewModel is DrawingToyViewModel) && Injector.GetInstance<IReportProviderFactory>().GetNewProviderFromObjectType(tvm.GetToy(), Facade) != null;
        }

        public override async Task ProcessSelectedItemsAndClose(List<ICubbyViewModel> selectedCubbyVms)
        {
            // The add and selection are awaited before ForceClose, so the dialog closes only after
            // they finish.
            await this._drawingWindowViewModel.AddItemAndSetSelection(new AddDrawingItemCommand(Facade, _drawingWindowViewModel.DrawingViewModel.Toy, selectedCubbyVms.Select(cvm => cvm.GetToy()).ToList()));
            ForceClose();
        }
    }
}

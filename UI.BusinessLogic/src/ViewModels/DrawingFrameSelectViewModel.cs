/*
 * Lets the user pick one frame from a cloned drawing tree and assigns it to the given report
 * items. Only frame toys and frame constructions can be selected, single selection is enforced,
 * and the generic tree-select view is reused. On confirmation the first selected item goes to the
 * ambiguity resolver, which may offer construction outputs. Only a resolved FrameToy runs
 * SetReportItemFrameCommand, and the dialog closes either way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
  public class DrawingFrameSelectViewModel : DrawingTreeSelectBaseViewModel
  {
    private readonly IEnumerable<ReportItemToy> _reportItemToys;

    public DrawingFrameSelectViewModel(IFacade facade, IEnumerable<ReportItemToy> reportItemToys)
      : base(facade, (CubbyViewModel)facade.Root)
    {
      _reportItemToys = reportItemToys;
    }

    public override string WindowName => Strings.Select_Frame;

    public override string MatchingViewOverride => "DrawingTreeSelectView";

    public override bool SelectMany => false;

    protected override bool IsSelectable(ToyViewModelWrapper tvm)
    {
      return tvm.TargetToyViewModel is FrameToyViewModel || tvm.TargetToyViewModel is FrameConstructionViewModel;
    }

    public override async Task ProcessSelectedItemsAndClose(List<ICubbyViewModel> selectedCubbyVms)
    {
      // A null resolver result, or a resolved toy that is not a FrameToy, leaves newFrame null,
      // and then the report items are not changed.
      var newFrame = ((IExposeToy)await AmbiguityResolver.Resolve(
        selectedCubbyVms.Select(cvm => cvm.ToyViewModel).FirstOrDefault(),
        SelectionSource.ActiveSelection,
        AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions,
        tvm => tvm.GetToy() is FrameToy))?.GetToy() as FrameToy;

      if (newFrame != null)
      {
        // The report items are materialized into a list once for the command.
        var setFrameCommand = new SetReportItemFrameCommand(Facade, _reportItemToys.ToList(), newFrame);
        await setFrameCommand.Run();
      }

      ForceClose();
    }
  }
}

using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
namespace UI.BusinessLogic.Commands
{
	/// <summary>
	/// Base class for Graphics Fit user actions. Contains common logic for both Selected and All UAs
	/// </summary>
	public abstract class GraphicsFitUserActionBase : UserAction
    {
	    private readonly bool _fitAll;
	    private readonly IGraphicsPane _paneToFit;

		/// <inheritdoc />
		protected GraphicsFitUserActionBase(IFacade facade, bool fitAll, IGraphicsPane paneToFit) : base(facade)
	    {
		    _fitAll = fitAll;

			//If none set, grab default
		    if (paneToFit == null)
		    {
			    // When no pane is passed in, the active view's pane is used. If that lookup also
			    // gives null, the main pane is chosen later when the action runs.
			    paneToFit = Injector.GetInstance<IWorkspaceManager>().GetActiveViewWithGraphics()?.GetGraphicsPane;
		    }
		    _paneToFit = paneToFit;
	    }

		/// <inheritdoc />
		protected override async System.Threading.Tasks.Task OnExecute()
		{
			//Gather our ToyVms
			var candidateCubbyVms = _fitAll ? Facade.AllCubbyViewModels : ContextCubbyViewModels;
			var toyVmsToFit = GetToyVmsToFit(candidateCubbyVms, _fitAll);
			// Returns without moving the camera when nothing is left to fit.
			if (!toyVmsToFit.Any())
			{
				return;
			}

			await new GraphicsFitCommand(Facade)
			{
				ToyVmsToFit = toyVmsToFit,
				PaneToFit = _paneToFit ?? Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane
			}.Run();
		}

		private static List<IToyViewModel> GetToyVmsToFit(IEnumerable<ICubbyViewModel> candidateCubbyVms, bool fittingToAll)
		{
			var finalCandidateToyVms = candidateCubbyVms.Select(cubbyVm => cubbyVm.ToyViewModel).ToList();
			var allGraphicsVms = new HashSet<IToyViewModel>();
			foreach (var candidateToyVm in finalCandidateToyVms)
			{
				//Get all AffectedItems
				allGraphicsVms.Add(candidateToyVm);

				//Gathers up all the things that are created by this object
				allGraphicsVms.UnionWith(candidateToyVm.GraphicItemsIAffect());
            }

			//Filter out our List
			allGraphicsVms = allGraphicsVms
				//Hidden ToyVms will distort camera
				.Where(vm => vm.VisibilityState == UI.Interfaces.Data.VisibilityState.Visible && vm is UI.Interfaces.Data.IAppearInGraphics)
				.ToHashSet();

			var toyVmsToFit = new List<IToyViewModel>();
			foreach (var toyVm in allGraphicsVms)
			{
				// Instrument view models are skipped when fitting everything. In a selection fit
				// they are kept only if they were selected directly, not reached through another
				// item.
				var skipValidateForFile =
					toyVm is InstrumentToyViewModel //Only fit to instruments that were picked directly when fitting to the selection
					&& (fittingToAll || !finalCandidateToyVms.Contains(toyVm));
				if (skipValidateForFile)
					continue;

				var toy = toyVm.GetToy();

				//Check for empty or invalid toys, ignore those
				var physicalToy = toy as PhysicalToy;
				var cloudToy = toy as CloudToy;
				// This drops physical toys that are not valid, and cloud toys that have no points.
				var invalidPhysicalToy = physicalToy != null && (!physicalToy.Valid || cloudToy != null && !cloudToy.HasPoints());

				var vectorToy = toy as VectorGroupToy;
				// Empty vector groups are dropped as well. The physicalToy null check keeps toys
				// that are also physical toys out of this test.
				var emptyVectorGroup = physicalToy == null && vectorToy != null && !vectorToy.Vectors.Any();
				if (
					invalidPhysicalToy ||
					emptyVectorGroup
				)
				{
					continue;
				}

				toyVmsToFit.Add(toyVm);
			}

			return toyVmsToFit.ToList();
		}
    }
}

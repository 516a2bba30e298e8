/*
 * Sets up a quick comparison of the primary instrument's view against every CAD model under the
 * root. A comparison with vector-group output is added at the root and registered for undo. The
 * CAD holders are copied into its reference bucket and the instrument toy is set as its input,
 * each through a nested command. The shared QuickComparisonMode flag is set on Do and Redo and
 * cleared on Undo.
 */
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddQuickComparisonCommand : CommandWithToyResult<ComparisonToy>
    {
        public override string Description { get => Strings.CreateSurfacePointComparison; set { } }

        public AddQuickComparisonCommand(IFacade facade) : base(facade)
        {
        }

        public override async Task Do()
        {
            // With no primary HUD model there is no input to compare, so Do returns before
            // changing state or adding undo entries.
            if (Facade.InstManager.PrimaryHudModel == null)
            {
                return;
            }

            SignalAnalytics("Quick Comparison");

            Facade.State.QuickComparisonMode = true;

            var newToy = new ComparisonToy();
            newToy.Settings.DesiredOutput = ComparisonSettings.OutputMode.VectorGroup;

            //Add comparison to building top cubby (bypass tree selection adding into the selected object)
            var newComparison = Building.AddComparisonToy(Building.Root, Strings.Comparison1, newToy);
            AddToUndo(newComparison);

            // Label visibility is applied in a callback because the view model exists only once
            // the toy is wrapped.
            Facade.OnToyWrapped(newToy, tvm => ((ComparisonToyViewModel) tvm).VectorGroupSettings.ShowLabels = true);
            
            // Collects the first holding cubby of each CAD toy under the root, so the copy works
            // on cubbies rather than toys.
            var cads = Building.Root.GetSpecificDescendentToys<CADToy>().Select(c => c.GetFirstHolderOfMe()).ToList();
            
            //Copy CADs into Reference bucket
            var copy = new CopyCommand(Facade, cads, newToy.GetReferenceBucket());
            await DoNestedCommand(copy);

            //Add InstView into Actual Bucket
            var instCmd = new SetMeasurementTargetCommand(Facade, Facade.InstManager.PrimaryHudModel.Toy, newToy.GetInputBucket(), true, true);
            await DoNestedCommand(instCmd);
            
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            await base.Undo();
            // Cleared only after base undo has removed the comparison.
            Facade.State.QuickComparisonMode = false;
        }

        public override Task Redo()
        {
            // Set before base redo recreates the comparison, matching the order in Do.
            Facade.State.QuickComparisonMode = true;
            return base.Redo();
        }
    }
}

/*
 * Creates regional callouts from points picked on clouds, meshes or vector toys, plus a drawing
 * variant that also places each callout on a drawing. AddRegionalCalloutStep allows component
 * selection only on toys that report they can have regional values. GetCalloutCommand turns the
 * first selected component into an anchor point, and the resulting AddRegionalCalloutCommand runs
 * under the shared CalloutGroup holder. AddDrawingRegionalCalloutStep reuses that command builder
 * and aims selection at the graphics pane of its anchor's view model. After each callout it runs
 * the command from AddDrawingCalloutStep to add the callout to the drawing.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Prompting;
using UI.Localization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology.Drawings;
using GARSALIA.Geometry;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddRegionalCalloutStep : SelectionStep
    {
        /// <summary>
        /// Copies receive this same holder, so a group created by one copy is seen by every copy.
        /// </summary>
        public ToyHolder<Node> CalloutGroup { get; set; }

        public AddRegionalCalloutStep(ToyHolder<Node> calloutGroup)
            : base(() => Strings.CreateRegionalCalloutPrompt)
        {
            CalloutGroup = calloutGroup;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddRegionalCalloutStep(CalloutGroup);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes
        {
            get
            {
                // Only component modes are enabled; these match the three selection types that
                // GetCalloutCommand handles.
                return
                    SelectionManager.SelectionModes.CloudComponent |
                    SelectionManager.SelectionModes.VectorComponent |
                    SelectionManager.SelectionModes.MeshComponent;
            }
        }

        public override SelectionModeFeatures MouseClickSelectionFeatures
        {
            get
            {
                var baseF = base.MouseClickSelectionFeatures;
                // Asks for individual cloud points and the nearest mesh vertex, so each click
                // yields one concrete point to anchor the callout.
                baseF.CloudSelectionReturnIndividualPoints = true;
                baseF.MeshGetClosestVertex = true;
                return baseF;
            }
        }

        public override bool IsToyValidForComponentSelection(Toy toy)
        {
            // Toys that do not implement IRegionalValues give null here and are rejected through
            // the null-coalescing false.
            var hasRegionalValues = toy as GARSALIA.Core.IRegionalValues;
            return hasRegionalValues?.CanHaveRegionalValues() ?? false;
        }

        protected override bool IsSelectable(CloudSelection cloudSelection)
        {
            return true;
        }

        protected override bool IsSelectable(MeshSelection meshSelection)
        {
            return true;
        }

        protected override bool IsSelectable(VectorSelection vectorSelection)
        {
            return true;
        }

        protected override bool RepeatAfterSelection => true;

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var calloutCmd = await GetCalloutCommand(selectedObjects[0]);
            if (calloutCmd != null)
                await calloutCmd.Run();

            return null;
        }

        /// <summary>
        /// Returns null for a cloud selection without a best point, or for an object that is none
        /// of the three selection types; callers then run nothing.
        /// </summary>
        protected async Task<ICommandWithToyResult> GetCalloutCommand(object selectedObject)
        {
            switch (selectedObject)
            {
                case CloudSelection cloudSelection:
                    var cloudToy = cloudSelection.CloudToy;
                    var bestPt = cloudSelection.GetBestPointInWorld();
                    if (!bestPt.HasValue)
                        return null;
                    return new AddRegionalCalloutCommand(Facade, new List<MetrologyBuildingToy>() {cloudToy}, bestPt.Value.GetNVector().YieldList(), CalloutGroup.Toy);
                case MeshSelection meshSelection:
                    var mesh = meshSelection.MeshToy;
                    // Uses the first selected mesh point; First throws if SelectedPoints is empty.
                    return new AddRegionalCalloutCommand(Facade, new List<MetrologyBuildingToy>() { mesh }, meshSelection.SelectedPoints.First().GetNVector().YieldList(), CalloutGroup.Toy);
                case VectorSelection vectorSelection:
                    var vectorToy = vectorSelection.VectorToy;
                    var index = (int)vectorSelection.SelectedIndicies.First();
                    var anchorPoint = vectorToy.Vectors[index].Origin;
                    // Both branches build the same command; the cross-section branch differs only
                    // in making sure a callout group exists first.
                    if (vectorToy.IsTypeInPathsToRoot<CrossSectionCutToy>())
                    {
                        //if we have no callout group yet then create one under the root
                        if (CalloutGroup.Toy == null)
                        {
                            // The group name is Strings.Callouts followed by the text "1".
                            var nodeCmd = new CreateGroupCommand(Facade, Facade.Building.Root, null, -1,
                                Strings.Callouts + (1));
                            await nodeCmd.Run();
                            // Storing the new group in the shared holder means later picks, and
                            // copies of this step, reuse it instead of creating another.
                            CalloutGroup.Toy = nodeCmd.NewToy;
                        }
                        return new AddRegionalCalloutCommand(Facade, new List<MetrologyBuildingToy>() { vectorToy }, anchorPoint.YieldList(), CalloutGroup.Toy);
                    }
                    return new AddRegionalCalloutCommand(Facade, new List<MetrologyBuildingToy>() { vectorToy }, anchorPoint.YieldList(), CalloutGroup.Toy);
            }

            return null;
        }

    }

    public class AddDrawingRegionalCalloutStep : AddRegionalCalloutStep
    {
        private ToyHolder<DrawingGraphicalBase> _graphicAnchor;
        public AddDrawingRegionalCalloutStep(ToyHolder<Node> calloutGroup, ToyHolder<DrawingGraphicalBase> graphicAnchor) : base(calloutGroup)
        {
            _graphicAnchor = graphicAnchor;
        }

        /// <summary>
        /// Casts the anchor's view model to DrawingGraphicalBaseToyViewModel, so _graphicAnchor.Toy
        /// must have a view model of that type whenever this is read.
        /// </summary>
        public override IGraphicsPaneViewModel TargetedGraphicsPaneViewModel => 
            (((DrawingGraphicalBaseToyViewModel)Facade.ViewModelForToy(_graphicAnchor.Toy))).GraphicsPaneViewModel;

        protected override IPromptStep OnMakeCopy()
        {
            return new AddDrawingRegionalCalloutStep(CalloutGroup, _graphicAnchor);
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var cmd = await GetCalloutCommand(selectedObjects[0]);
            if (cmd != null)
            {
                await cmd.Run();

                // The created toy is read only after Run, then cast to CalloutToy and handed with
                // the anchor to AddDrawingCalloutStep's command builder.
                var callout = (CalloutToy) cmd.GetToy();
                await (await AddDrawingCalloutStep.GetDrawingCalloutcommand(Facade, callout, _graphicAnchor.Toy)).Run();
            }

            return null;
        }

    }
}

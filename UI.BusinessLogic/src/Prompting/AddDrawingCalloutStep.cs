/*
 * Adds a callout for a picked toy to a callout group and then places that new callout on a drawing
 * graphic. OnSelected runs AddCalloutCommand first and passes its NewToy to
 * GetDrawingCalloutcommand. That method waits for view models of the callout, its anchor source
 * and the graphic, converts the callout anchor from world to UI layout, and sets the callout's
 * relative position. It then returns the command that attaches the callout to the drawing. The
 * order matters because the second command needs the toy the first one creates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Drawings;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Prompting
{
    public class AddDrawingCalloutStep : AddCalloutStep 
    {
        /// <summary>
        /// Holds the drawing graphic that new callouts are attached to; it also decides which
        /// graphics pane the step targets.
        /// </summary>
        private ToyHolder<DrawingGraphicalBase> _graphicAnchor;

        public AddDrawingCalloutStep(ToyHolder<Node> calloutGroup,
                                     ToyHolder<DrawingGraphicalBase> graphicAnchor) : base(calloutGroup)
        {
            _graphicAnchor = graphicAnchor;
        }

        /// <summary>
        /// The pane comes from the anchor toy's view model, which is cast to
        /// DrawingGraphicalBaseToyViewModel; a view model of any other type throws here.
        /// </summary>
        public override IGraphicsPaneViewModel TargetedGraphicsPaneViewModel =>
            ((DrawingGraphicalBaseToyViewModel) Facade.ViewModelForToy(_graphicAnchor.Toy)).GraphicsPaneViewModel;
        
        protected override IPromptStep OnMakeCopy()
        {
            return new AddDrawingCalloutStep(CalloutGroup, _graphicAnchor);
        }

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions;

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
                                                                      SelectionSource selectionSource)
        {
            // Only the first selected object is used, and it must implement IExposeToy.
            var toy = ((IExposeToy) selectedObjects[0]).GetToy();

            var cmd = new AddCalloutCommand(Facade, toy.YieldList(), CalloutGroup.Toy);
            await cmd.Run();
            // The inner await builds the placement command and the outer await runs it. Both
            // happen only after AddCalloutCommand has finished and NewToy exists.
            await (await GetDrawingCalloutcommand(Facade, cmd.NewToy, _graphicAnchor.Toy)).Run();

            return null;
        }

        public static async Task<ICommandBase> GetDrawingCalloutcommand(IFacade facade,
                                                                        CalloutToy calloutToy,
                                                                        DrawingGraphicalBase graphicsToy )
        {
            var newCalloutVm = (CalloutToyViewModelBase)facade.WaitForToyToBeWrapped(calloutToy);
            // Regional-value callouts supply their own anchor through their view model. Other
            // callouts take it from the view model wrapping the toy returned by GetData.
            var targetVm = calloutToy is CalloutRegionalValueToy
                ? (ICalloutProvider)(CalloutRegionalValueToyViewModel)newCalloutVm
                : (ICalloutProvider)facade.WaitForToyToBeWrapped(calloutToy.GetData());

            var graphicAnchorVm =
                (DrawingGraphicalBaseToyViewModel)facade.WaitForToyToBeWrapped(graphicsToy);

            NPoint screenGraphAnchor = default(NPoint);
            // The world-to-layout conversion runs in Task.Run and is awaited. The first converted
            // point is kept, or default(NPoint) if the conversion yields none.
            await Task.Run(() => screenGraphAnchor = graphicAnchorVm
                .GraphicsPaneViewModel.GraphicsPane.ConvertWorldToUILayout(new[]
                    {
                        targetVm.CalloutInfo.GetAnchor()
                    },
                    0, 0).FirstOrDefault());

            // This offset, in UI layout units, is 50 for regional-value callouts and 200
            // otherwise. It moves the callout up and to the left of its anchor.
            var size = calloutToy is CalloutRegionalValueToy ? 50 : 200;
            // Example: with anchor x 600, size 200 and width 1000, the result is (600-200)/1000 =
            // 0.4. With anchor x 100 it is -0.1, which Clamp(0,1) raises to 0, keeping the callout
            // inside the view.
            newCalloutVm.ViewRelativeLeft =
                ((screenGraphAnchor.x - size) / graphicAnchorVm.Width).Clamp(0,1) ;
            newCalloutVm.ViewRelativeTop =
                ((screenGraphAnchor.y - size) / graphicAnchorVm.Height).Clamp(0, 1) ;

            // The command is returned unrun, and the caller must run it to attach the callout to
            // the drawing found above the graphic.
            return new AddDrawingCalloutsCommand(facade, calloutToy.YieldList(),
                                                 graphicsToy.FindDrawingAncestor(),
                                                 graphicsToy);

        }
    }
}

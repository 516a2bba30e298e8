/*
 * Lets the user pick vector components in one graphics pane and, for each pick, runs a command
 * that adds a regional callout to a cross section at the picked vector's origin. The step targets
 * the pane given to its constructor and offers only vector-component selection. It accepts only
 * toys that implement IRegionalValues and report that they can have regional values. Because
 * RepeatAfterSelection is true, the step asks to be repeated after each selection instead of
 * ending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;
using IRegionalValues = GARSALIA.Core.IRegionalValues;

namespace UI.BusinessLogic.Prompting
{
    public class AddCrossSectionCalloutStep : SelectionStep
    {
        /// <summary>
        /// The pane this step prompts in; copies made by OnMakeCopy share the same pane.
        /// </summary>
        private readonly IGraphicsPaneViewModel _graphicsPane;
        
        public AddCrossSectionCalloutStep( IGraphicsPaneViewModel graphicsPane)
            : base (()=> Strings.CreateCrossSectionCalloutPrompt)
        {
            _graphicsPane = graphicsPane;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddCrossSectionCalloutStep( _graphicsPane);
        }
        public override IGraphicsPaneViewModel TargetedGraphicsPaneViewModel => _graphicsPane;
        
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.VectorComponent;

        public override bool IsToyValidForComponentSelection(GARSALIA.Data.Framework.Toy toy)
        {
            // A toy that does not implement IRegionalValues gives null from the as-cast, and ??
            // turns that into false, so such toys are rejected rather than causing an exception.
            return (toy as IRegionalValues)?.CanHaveRegionalValues() ?? false;
        }
        protected override bool IsSelectable(VectorSelection vectorSelection)
        {
            return true;
        }
        protected override bool RepeatAfterSelection => true;

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
                                                                      SelectionSource selectionSource)
        {
            // The foreach casts each selected object to VectorSelection, so an object of any other
            // type throws InvalidCastException.
            foreach (VectorSelection vectorSelection in selectedObjects)
            {
                var plane = vectorSelection.VectorToy;
                // Only the first selected index is used, and other indices in the same selection
                // are ignored; First throws if the selection has no indices.
                var idx = (int) vectorSelection.SelectedIndicies.First();
                var anchor = plane.Vectors[idx].Origin;
                // Each selection gets its own command, anchored at the origin of that vector in
                // the plane toy's Vectors list.
                var cmd = new AddRegionalCalloutToCrossSectionCommand(Facade,
                    new List<VectorGroupToy> {plane}, anchor.YieldList());

                // Commands run one after another, and each is awaited before the next selection is
                // handled.
                await cmd.Run();
            }

            // Returns null, so no follow-up prompt steps are produced.
            return null;
        }
    }
}

/*
 * A repeating step that adds projection targets to a watch window's reference bucket. Only toys
 * implementing IProjectionTarget that are not already direct children of that bucket can be
 * selected. OnSelected copies the holders of all selected toys into the bucket with one
 * CopyCommand. The watch window is fetched through the stored delegate on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddProjectionTargetsToWatchWindow : SelectionStep
    {
        /// <summary>
        /// A delegate, so the current watch window is resolved each time a candidate is checked or
        /// a selection is handled.
        /// </summary>
        private readonly Func<WatchWindowToy> _wwFunc;
        public AddProjectionTargetsToWatchWindow(Func<WatchWindowToy> wwFunc)
            : base(()=>Strings.SelectItemsToWatch)
        {

            _wwFunc = wwFunc;
        }
        protected override IPromptStep OnMakeCopy()
        {
            return new AddProjectionTargetsToWatchWindow(_wwFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;  

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toyCandidate = ((IExposeToy) toyVmCandidate).GetToy();
            if (toyCandidate is IProjectionTarget)
            {
                // If the reference bucket or its child list is null, ?? true makes the inner value
                // true, and the negation then rejects the candidate. Otherwise the candidate is
                // selectable only when it is not already a direct child. Unlike the counterpart
                // checks in similar steps, this is a plain Contains test.
                return  !(_wwFunc().GetReferenceBucket()?.GetDirectChildToys()?.Contains(toyCandidate) ?? true);
            }

            return false;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
                                                                      SelectionSource selectionSource)
        {
            // Every selected object is used here, not just the first. Each must be an
            // IToyViewModel that also implements IExposeToy, and its holder is what gets copied.
            var cubbies = selectedObjects.Cast<IToyViewModel>().Select(t => ((IExposeToy) t).GetToy().GetFirstHolderOfMe()).ToList();
            // A single command copies all holders together into the reference bucket.
            var cmd = new CopyCommand(Facade, cubbies, _wwFunc().GetReferenceBucket());
            await cmd.Run();
            return null;
        }
    }
}

/*
 * Adds geometry constructions, one pick at a time, to a pattern's input bucket returned by a
 * delegate. The delegate is called anew in IsSelectable and in OnSelected, so both act on
 * whichever bucket it returns at that moment. Candidates must be GeometryConstruction toys that
 * the ambiguity resolver does not find already in the bucket. A pick copies the first holder of
 * the first selected toy into the bucket.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddToPatternInputBucketStep : SelectionStep
    {
        private readonly Func<InputBucket> _inputBucketFunc;

        public AddToPatternInputBucketStep(Func<InputBucket> inputBucketFunc)
            : base(() => Strings.SelectFeaturesToAddToPatternPrompt)
        {
            _inputBucketFunc = inputBucketFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddToPatternInputBucketStep(_inputBucketFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        /// <summary>
        /// Both basic and advanced prompting assume the construction for ambiguous picks, so the
        /// outputs-as-options behavior used by the other input steps is not enabled here.
        /// </summary>
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            if (!(toy is GeometryConstruction))
                return false;
            //Check not already been added
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_inputBucketFunc().Yield(), toy))
                return false;
            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only selectedObjects[0] is used, matching a step that repeats for each further pick.
            var selectedCubby = ((IToyViewModel) selectedObjects[0]).GetToy().GetFirstHolderOfMe();
            var copyCmd = new CopyCommand(Facade, selectedCubby.Yield(), _inputBucketFunc(), false);
            await copyCmd.Run();

            return null;
        }

    }
}

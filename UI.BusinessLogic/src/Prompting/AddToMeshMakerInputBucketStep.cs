/*
 * Collects clouds for mesh creation by copying picked cloud bundles or cloud toys into every input
 * bucket that a delegate supplies. Unlike the single-pick steps, it allows multiple selection and
 * does not override RepeatAfterSelection. OnSelected passes all selected objects at once. A
 * candidate is rejected if the ambiguity resolver finds it already in any bucket; with no buckets,
 * any cloud bundle or cloud toy passes.
 */
using GARSALIA.Data.Framework;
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
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddToMeshMakerInputBucketStep : SelectionStep
    {
        private readonly Func<List<Toy>> _inputBucketsFunc;

        public AddToMeshMakerInputBucketStep(Func<List<Toy>> inputBucketsFunc)
            : base(() => Strings.SelectCloudsForMeshPrompt)
        {
            _inputBucketsFunc = inputBucketsFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddToMeshMakerInputBucketStep(_inputBucketsFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions | AmbiguityResolutionBehavior.AssumeCloudBundle;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions | AmbiguityResolutionBehavior.ProvideCloudBundleAndCloudToysAsOptions;
        public override bool AllowMultipleSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            if (!(toy is CloudBundle || toy is CloudToy))
                return false;
            //Check not already been added
            foreach (var inputBucket in _inputBucketsFunc())
            {
                if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(inputBucket.Yield(), toy))
                    return false;
            }
            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Maps every selected view model to its toy's first holder, so one CopyCommand per
            // bucket carries the whole selection.
            var selectedCubbies = selectedObjects.Select(o => ((IToyViewModel) o).GetToy().GetFirstHolderOfMe()).ToList();
            foreach (var childToy in _inputBucketsFunc())
            {
                // The same list of holders is copied into each bucket; with three buckets and two
                // picks, three commands each copy two holders.
                var copyCmd = new CopyCommand(Facade, selectedCubbies, childToy, false);
                await copyCmd.Run();
            }
            return null;
        }
    }
}

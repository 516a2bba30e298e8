/*
 * Lets the user add constructions, physical toys or cloud bundles as inputs to a set of
 * construction input buckets obtained through a delegate. IsSelectable screens each candidate
 * against every bucket. It rejects the candidate when it is that bucket's owning construction, an
 * output of that owner, or already present according to the ambiguity resolver. With an empty
 * bucket list, only the type test can reject a candidate. OnSelected copies the first holder of
 * the first selected toy into each bucket with its own CopyCommand, run one after another, and the
 * step repeats after every pick.
 */
using GARSALIA.Core;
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
using System.Threading.Tasks;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddToConstructionInputBucketStep : SelectionStep
    {
        private readonly Func<List<Toy>> _inputBucketsFunc;

        public AddToConstructionInputBucketStep(Func<List<Toy>> inputBucketsFunc)
            : base(() => Strings.SelectInputsToAddPrompt)
        {
            _inputBucketsFunc = inputBucketsFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddToConstructionInputBucketStep(_inputBucketsFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        /// <summary>
        /// In basic prompting an ambiguous pick is taken as the construction or cloud bundle;
        /// advanced prompting instead offers the construction with its outputs, or the bundle with
        /// its cloud toys, as choices.
        /// </summary>
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions | AmbiguityResolutionBehavior.AssumeCloudBundle;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions | AmbiguityResolutionBehavior.ProvideCloudBundleAndCloudToysAsOptions;

        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            if (!(toy is Construction || toy is PhysicalToy || toy is CloudBundle))
                return false;
            //maybe an output
            foreach (var inputBucket in _inputBucketsFunc())
            {
                var bucketOwner = inputBucket.GetParent();
                // Null when the candidate is a physical toy or cloud bundle, which skips the owner
                // test but not the output test.
                var construction = toy as Construction;
                //the construction that owns this input bucket so skip
                if (construction != null && construction == bucketOwner)
                    return false;
                //skip the constructions outputs
                if (toy.GetIComputableThatOutputsMe() == bucketOwner)
                    return false;
                if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(inputBucket.Yield(), toy))
                    return false;
            }
            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var selectedCubby = ((IToyViewModel) selectedObjects[0]).GetToy().GetFirstHolderOfMe();
            foreach (var childToy in _inputBucketsFunc())
            {
                var copyCmd = new CopyCommand(Facade, selectedCubby.Yield(), childToy, false);
                await copyCmd.Run();
            }
            return null;
        }

    }
}

/*
 * Picks the point cloud that serves as the actual input of a cloud-to-CAD alignment and copies its
 * holder into the alignment's actual input bucket. Only cloud bundles and measured clouds that are
 * not already in that bucket are accepted. Ambiguous picks resolve to the cloud bundle in both
 * prompting modes.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectCloudForCloudToCadAlignmentStep : SelectionStep
    {
        private readonly Func<Alignment> _alignment;
        /// <summary>
        /// In the code shown, this only changes the prompt suffix: the Enter-to-create hint when
        /// true, a plain colon when false.
        /// </summary>
        private readonly bool _createOnEnter;

        public SelectCloudForCloudToCadAlignmentStep(Func<Alignment> alignment, bool createOnEnter) : base(() => Strings.Select_Cloud_for_Alignment +
            (createOnEnter ? Strings.__Enter_to_Create__ : ":"))
        {
            _alignment = alignment;
            _createOnEnter = createOnEnter;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectCloudForCloudToCadAlignmentStep(_alignment, _createOnEnter);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes
        {
            get { return SelectionManager.SelectionModes.Object; }
        }

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors
        {
            // Both modes assume the cloud bundle, so a click inside a bundle selects the bundle
            // rather than asking which item is meant.
            get { return AmbiguityResolutionBehavior.AssumeCloudBundle; }
        }

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors
        {
            get { return AmbiguityResolutionBehavior.AssumeCloudBundle; }
        }

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var candidate = toyVmCandidate.GetToy();

            if (!((candidate is CloudBundle || candidate is MeasuredCloudToy))) return false;

            // The check calls the alignment accessor every time, so a cloud added by an earlier
            // selection is rejected afterwards.
            return !AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_alignment().GetActualInputBucket().YieldList(), candidate);
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var toy = ((IToyViewModel) selectedObjects[0]).GetToy();
            // Only the first selected object is copied. Existing bucket contents are not removed
            // first.
            await new CopyCommand(Facade, new[] { toy.GetFirstHolderOfMe() }, _alignment().GetActualInputBucket()).Run();

            return null;
        }
    }
}

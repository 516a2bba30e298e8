/*
 * Lets the user pick plane objects and copies each picked plane's first holder into every input
 * bucket the delegate supplies. Selection is limited to object mode, and a candidate is accepted
 * only if its toy is a PlaneToy that is not already in the buckets as itself or as a counterpart.
 * RepeatAfterSelection keeps the step going after each pick.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddPlaneToInputBucketStep : SelectionStep
    {
        /// <summary>
        /// Kept as a delegate so each call reads the current buckets; copies made by OnMakeCopy
        /// share it.
        /// </summary>
        private readonly Func<List<InputBucket>> _buckets;

        public AddPlaneToInputBucketStep(Func<List<InputBucket>> buckets) : base(() => Strings.AddPlaneToInputBucketStep_AddPlaneToInputBucketStep_Add_Clipping_Plane)
        {
            _buckets = buckets;
        }


        protected override IPromptStep OnMakeCopy()
        {
            return new AddPlaneToInputBucketStep(_buckets);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = ((IExposeToy)toyVmCandidate).GetToy();
            if (!(toy is PlaneToy)) return false;
            // Stops the same plane from being added to the buckets twice.
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_buckets(), toy)) return false;

            return true;
        }


        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only the first selected object is used; IsSelectable has already required a
            // PlaneToy.
            var planeToy = (PlaneToy)((IExposeToy)(IToyViewModel)selectedObjects[0]).GetToy();

            var buckets = _buckets();

            foreach (var bucket in buckets)
            {
                // One CopyCommand per bucket, awaited in turn, so three buckets give three copies
                // of the holder.
                var cmd = new CopyCommand(Facade, planeToy.GetFirstHolderOfMe().Yield(), bucket, false, -1);
                await cmd.Run();
            }

            return null;
        }
    }
}

/*
 * Lets the user pick point clouds and copies the holders of the picked toys into the measurement
 * input bucket of every cross-section analysis that the supplied function returns. That function
 * is called again on each selectability check and on each selection, so the analyses it lists can
 * change between calls. A candidate is rejected if it already sits in any of those buckets.
 * Otherwise a cloud bundle is accepted, and any other toy is accepted only when it is a cloud toy
 * view model without color values.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddActualsForCrossSectionStep : SelectionStep
    {
        /// <summary>
        /// Called on demand rather than stored as a list, so each check and each copy sees the
        /// analyses as they are at that moment.
        /// </summary>
        private readonly Func<List<CrossSectionAnalysis>> _crossSections;

        public AddActualsForCrossSectionStep(Func<List<CrossSectionAnalysis>> crossSectionsAnalysis) : base(() => Strings.Select_clouds_for_the_Cross_Section)
        {
            _crossSections = crossSectionsAnalysis;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // The copy shares the same function.
            return new AddActualsForCrossSectionStep(_crossSections);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeCloudBundle;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideCloudBundleAndCloudToysAsOptions;
        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var candidateToy = toyVmCandidate.GetToy();

            // cannot allow a candidate that is already in use in another measurement input bucket somewhere
            foreach (var csa in _crossSections())
            {
                // I pass in a list here because the measurement input bucket only checks counterparts if target is multi
                if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(csa.GetMeasurementInputBucket().Yield(), candidateToy))
                {
                    return false;
                }
            }

            // Cloud bundles pass as soon as the bucket check clears, with no color test.
            if (candidateToy is CloudBundle)
            {
                return true;
            }

            if (!(toyVmCandidate is CloudToyViewModel cloudToyVm))
                return false;

            // A cloud that carries color values is not offered.
            return !cloudToyVm.HasColorValues;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Toys with no first holder are dropped, so the list can be shorter than the
            // selection.
            var ptChildren = selectedObjects.Cast<IToyViewModel>().Select(tvm => tvm.GetToy().GetFirstHolderOfMe()).Where(t => t != null).ToList();

            foreach (var cs in _crossSections())
            {
                // The same holder list goes to every analysis, one command per bucket, each
                // awaited before the next starts.
                var cmd = new CopyCommand(Facade, ptChildren, cs.GetMeasurementInputBucket(), false);
                await cmd.Run();
            }

            return null;
        }
    }
}

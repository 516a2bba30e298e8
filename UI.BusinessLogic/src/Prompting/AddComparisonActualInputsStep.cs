/*
 * Prompt step that repeatedly lets the user pick measured data (point groups, clouds, cloud
 * bundles, point-reducible toys or input buckets) and copies each pick into a comparison's input
 * bucket. The comparison is not stored. It comes from a delegate that IsSelectable and OnSelected
 * invoke on every call, so both act on whatever comparison the delegate returns at that moment.
 * IsSelectable filters by type, recurses into drillable containers, and rejects anything already
 * in the comparison's reference or input bucket. OnSelected then runs a CopyCommand on the chosen
 * toy's first holder.
 */
using GARSALIA.Core;
using GARSALIA.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddComparisonActualInputsStep : SelectionStep
    {
        /// <summary>
        /// Invoked on each check and selection instead of cached; a copy made by OnMakeCopy shares
        /// this same delegate and so the same source of the comparison.
        /// </summary>
        private readonly Func<ComparisonToy> _comparisonFunc;

        public AddComparisonActualInputsStep(Func<ComparisonToy> comparisonFunc)
            : base(() => Strings.SelectComparisonActualsPrompt)
        {
            _comparisonFunc = comparisonFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddComparisonActualInputsStep(_comparisonFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        
        /// <summary>
        /// Basic and advanced prompting use identical flags here, so ambiguous picks are resolved
        /// the same way at both levels.
        /// </summary>
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions |
                                                                                     AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions |
                                                                                     AmbiguityResolutionBehavior.AssumeCloudBundle;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions |
                                                                                  AmbiguityResolutionBehavior.ProvidePointGroupAndPointsAsOptions |
                                                                                  AmbiguityResolutionBehavior.AssumeCloudBundle;
        protected override bool RepeatAfterSelection
        {
            get { return true; }
        }

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();

            // Type gate runs first, so a container is considered only if it passes this test
            // itself before its children are examined.
            if (!(toy is PointGroupToy || toy is CloudToy || toy is CloudBundle || toy is IPointReducible || toy is InputBucket)) return false;

            // A container is selectable only if every child from GetChildToysAndDrillContainers
            // has a view model and is itself selectable; the recursion reaches nested containers,
            // and a container with no children passes this loop.
            if ((toy is IDrillableContainer))
            {
                //Pretty slow, but useful for composite alignment comparisons because you can select groupings that must sift through all the descendants
                foreach (var save in toy.GetChildToysAndDrillContainers())
                {
                    var vm = Facade.ViewModelForToy(save);
                    if (vm == null) return false;

                    var rez = IsSelectable(vm);
                    if (!rez) return false;
                }
            }

            var comparisonToy = _comparisonFunc.Invoke();
            // A toy the resolver reports as already in either bucket is rejected, which keeps one
            // item from being added to both sides or added twice.
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(new List<InputBucket>
            {
                comparisonToy.GetReferenceBucket(), comparisonToy.GetInputBucket()
            }, toy)) return false;

            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var buck = _comparisonFunc.Invoke().GetInputBucket();
            // Only the first selected object is used, and the cast throws if it is not an
            // IToyViewModel; the toy's first holder, not the toy itself, is what gets copied.
            var set = ((IToyViewModel)selectedObjects[0]).GetToy().GetFirstHolderOfMe();
            var copyCommand = new CopyCommand(Facade, set.Yield(), buck);
            await copyCommand.Run();

            // Null is returned rather than follow-up steps once the copy has finished.
            return null;
        }
    }
}

/*
 * Prompt step that repeatedly lets the user pick reference geometry and copies each pick into a
 * comparison's reference bucket. Accepted picks are projection targets, or drillable containers
 * whose contents all qualify. It mirrors the actual-inputs step with three differences: the
 * accepted types, offering only construction outputs when resolving ambiguity, and the target
 * bucket. The comparison comes from a delegate invoked on each check and selection.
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
    public class AddComparisonReferenceInputsStep : SelectionStep
    {
        private readonly Func<ComparisonToy> _comparisonFunc;

        public AddComparisonReferenceInputsStep(Func<ComparisonToy> comparisonFunc)
            : base(() => Strings.SelectComparisonReferencesPrompt)
        {
            _comparisonFunc = comparisonFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddComparisonReferenceInputsStep(_comparisonFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        /// <summary>
        /// Initialized once per instance; both levels offer only construction outputs, unlike the
        /// actual-inputs step, which also offers point groups and points.
        /// </summary>
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors { get; } =
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors { get; } =
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override bool RepeatAfterSelection
        {
            get { return true; }
        }

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();

            // Drillable containers pass this gate whatever their own type and are then judged by
            // their children below.
            if (!(toy is IProjectionTarget || toy is IDrillableContainer)) return false;

            // Every child must have a view model and be selectable by these same rules,
            // recursively; a container with no children passes.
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
            // Rejects toys already in the comparison's reference or input bucket, so one toy
            // cannot serve as both reference and actual.
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(new List<InputBucket>
            {
                comparisonToy.GetReferenceBucket(), comparisonToy.GetInputBucket()
            }, toy)) return false;

            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only the first selected object is used, cast to IToyViewModel; its toy's first
            // holder is copied into the reference bucket.
            var set = ((IToyViewModel)selectedObjects[0]).GetToy().GetFirstHolderOfMe();
            var buck = _comparisonFunc.Invoke().GetReferenceBucket();
            var copyCommand = new CopyCommand(Facade, set.Yield(), buck);
            await copyCommand.Run();

            return null;
        }
    }
}

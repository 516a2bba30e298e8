/*
 * Collects projection targets into a list that the caller owns. RepeatAfterSelection is true, and
 * each selection appends the picked toys. A target already in the list, itself or as a
 * counterpart, cannot be picked again. Undo removes the last list entry once per completed
 * selection, using a flag that tracks whether this instance has added something not yet undone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Selects an IProjectionTarget
    /// </summary>
    public class SelectIProjectionTargetStep : SelectionStep
    {
        private readonly List<IProjectionTarget> _holder;

        /// <summary>
        /// True after OnSelected has added to the list and before OnUndo has removed from it. It
        /// guards against undoing a selection that never happened.
        /// </summary>
        private bool _stepComplete;
        public SelectIProjectionTargetStep(List<IProjectionTarget> holder, Func<string> promptText) : base(promptText)
        {
            _holder   = holder;
            _stepComplete = false;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // The copy shares the same list, so all copies add to one collection. Its completion
            // flag starts false.
            return new SelectIProjectionTargetStep(_holder, _promptText);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var candidateToy = toyVmCandidate.GetToy();
            if (candidateToy is IProjectionTarget)
                return !AmbiguityResolver.IsCounterpartOrCandidateAlreadyInList(_holder.Cast<Toy>().ToList(), candidateToy);
            return false;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
            SelectionSource selectionSource)
        {
            // Each selected view model becomes a target via an `as` cast. IsSelectable has already
            // limited candidates to IProjectionTarget.
            _holder.AddRange(selectedObjects.Select(s => ((IToyViewModel)s).GetToy() as IProjectionTarget));
            _stepComplete = true;
            return null;
        }

        protected override void OnUndo()
        {
            // Does nothing if this step never completed or the list is empty. Clearing the flag
            // afterwards stops a second undo from removing an entry this step did not add.
            if (_stepComplete && _holder.Any())
            {
                _holder.RemoveAt(_holder.Count - 1);
                _stepComplete = false;
            }
        }
    }
}

/*
 * Walks the user through choosing inputs for linear dimension constructions. A first-end step
 * takes a point-like or direction-like object and copies its holder into the input bucket of every
 * pending construction, then queues a second-end step. After the second pick, if repeating, it
 * queues three steps: create a new length dimension, show its properties, and start another
 * first-end step for it. One ConstructionsCreatedHelper is passed to every step it spawns and
 * records each construction made by a repeat. Enter with no selection deletes the pending
 * constructions and shows the last created one that is still connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectLinearDimensionInputsStep : SelectionStep
    {
        /// <summary>
        /// Re-evaluated on each use. Repeat steps pass a lambda that reads a new holder's Toy, so
        /// they target the newly created construction.
        /// </summary>
        protected readonly Func<IEnumerable<Construction>> _dimensionHolder;
        /// <summary>
        /// True for the step that picks the first object, false for the step that picks the second.
        /// </summary>
        protected readonly bool _firstEnd;
        /// <summary>
        /// When true, finishing a second pick queues another full create-and-pick cycle.
        /// </summary>
        protected readonly bool _repeating;
        /// <summary>
        /// The same instance goes to every copied and spawned step, so it collects constructions
        /// across all cycles.
        /// </summary>
        protected readonly ConstructionsCreatedHelper _constructionsCreatedHelper;

        public SelectLinearDimensionInputsStep(Func<IEnumerable<Construction>> dimensionHolder, Func<string> promptText, bool firstEnd, bool repeating, ConstructionsCreatedHelper constructionsCreatedHelper) : base(promptText)
        {
            _dimensionHolder = dimensionHolder;
            _firstEnd        = firstEnd;
            _repeating       = repeating;
            _constructionsCreatedHelper = constructionsCreatedHelper;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // The copy keeps the same holder delegate, flags and helper, so it continues the same
            // cycle.
            return new SelectLinearDimensionInputsStep(_dimensionHolder, _promptText, _firstEnd, _repeating, _constructionsCreatedHelper);
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // Delete the pending constructions, then show the properties of the last one still connected
            var command = new DeleteCommand(Facade, _dimensionHolder().Select(d => d.GetFirstHolderOfMe()));
            await command.Run();
            // Constructions that report IsDisconnected are skipped. With A then B recorded and B
            // disconnected, A's properties are shown. If none qualify, no step follows.
            var lastValidConstruction = _constructionsCreatedHelper.Constructions.LastOrDefault(d => !d.IsDisconnected());
            if (lastValidConstruction != null)
            {
                // Wrapped in a lambda, so the toy is taken from the construction when the
                // properties step asks for it.
                return new ShowToyPropertiesStep(() => lastValidConstruction.GetToy().Yield()).YieldList<IPromptStep>();
            }
            return null;
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var candidateToy = toyVmCandidate.GetToy();
            // Rejects a candidate if it, or its counterpart, is already in any pending
            // construction's input bucket.
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_dimensionHolder().Select(c => c.GetInputBucket()), candidateToy))
                return false;

            // A construction is judged by the toy its behavior makes. For example, a construction
            // that produces a point is treated as a point.
            if (candidateToy is Construction construction)
                candidateToy = construction.Behavior.MakeToy();
            // Existing dimensions, linear or angular, are never accepted as inputs to a new
            // dimension.
            if (candidateToy is LinearDimensionToy || candidateToy is AngularDimensionToy)
                return false;
            return candidateToy is IPointReducible || candidateToy is IDirection; // point and line constructions are an obvious start, and also fit constraints
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only the first selected object is used.
            var toy = ((IToyViewModel) selectedObjects[0]).GetToy();

            // The same holder is copied into every pending construction's bucket, with one
            // CopyCommand per bucket run in turn.
            var inputBuckets = _dimensionHolder().Select(c => c.GetInputBucket());
            foreach (var inputBucket in inputBuckets)
            {
                var command = new CopyCommand(Facade, toy.GetFirstHolderOfMe().Yield(), inputBucket, false);
                await command.Run();
            }

            if (_firstEnd)
                return GetSecondStep().Yield(); // begin the second step
            // After the second pick, a repeating step starts a new cycle. Otherwise no step
            // follows.
            if (_repeating && !_firstEnd)
                return GetRepeatSteps();
            return null;
        }

        protected virtual IPromptStep GetSecondStep()
        {
            // The second-end step keeps the holder, repeat flag and helper and changes only the
            // prompt, so it fills the same constructions.
            return new SelectLinearDimensionInputsStep(_dimensionHolder, () => Strings.Pick_the_second_object_, false, _repeating, _constructionsCreatedHelper)
            {
                IsCopy = true
            };
        }

        protected virtual List<IPromptStep> GetRepeatSteps()
        {
            // A fresh holder whose construction will use a new length-dimension behavior. Each
            // cycle gets its own holder.
            var holder = new ConstructionHolder(() => new DimensionBehaviorLength());
            return new List<IPromptStep>
                   {
                       new CreateConstructionStep(holder, false)
                   {
                       // Records the new construction in the shared helper so that Enter with no
                       // selection can later find it.
                       IsCopy = true,
                       ConstructionAdded = construction => _constructionsCreatedHelper.Constructions.Add(construction)
                   },
                   new ShowToyPropertiesStep(() => holder.Toy.YieldList<Toy>())
                   {
                       IsCopy = true
                   },
                   new SelectLinearDimensionInputsStep( () => holder.Toy.Yield(), () => Strings.Pick_the_first_object_, true, _repeating, _constructionsCreatedHelper)
                   {
                       IsCopy = true
                   }
                   };
        }
    }
}

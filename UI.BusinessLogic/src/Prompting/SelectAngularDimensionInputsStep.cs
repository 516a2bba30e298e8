/*
 * Collects inputs for angular dimensions by copying each picked item into the input bucket of
 * every construction the caller supplies. A candidate is accepted only if it reduces to a point or
 * a direction, is not itself a dimension, and is not already in any bucket. It must also match the
 * kind of input already present in each bucket. After the copy, buckets that now hold two points
 * call for an apex to be chosen next. That follow-up step is returned only when every bucket needs
 * it.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using GARSALIA.Data.Framework;
using GARSALIA.Core;
using GARSALIA.GDT;

namespace UI.BusinessLogic.Prompting
{
    public class SelectAngularDimensionInputsStep : SelectionStep
    {
        /// <summary>
        /// Read again on each call, so the set of dimensions being edited can change between calls.
        /// </summary>
        protected readonly Func<IEnumerable<Construction>> _dimensionHolder;

        public SelectAngularDimensionInputsStep(Func<IEnumerable<Construction>> dimensionHolder, Func<string> promptText) : base(promptText)
        {
            _dimensionHolder = dimensionHolder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectAngularDimensionInputsStep(_dimensionHolder, _promptText);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes
        {
            get
            {
                return SelectionManager.SelectionModes.Object;
            }
        }

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            // Buckets are rebuilt on every query, so the check reflects inputs copied in by
            // earlier selections.
            var buckets = _dimensionHolder().Select(c => c.GetInputBucket()).ToList();

            var tempToyVm = toyVmCandidate.GetToy();
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(buckets, tempToyVm)) return false;

            // convert the construction into a toy to check whether it's of the right type
            var dimension = tempToyVm as Construction;
            if (dimension != null)
            {
                // Behavior.MakeToy gives the geometric form of a construction, which the type
                // tests below check instead of the construction object.
                tempToyVm = dimension.Behavior.MakeToy();
            }
            if (!(tempToyVm is IPointReducible) && !(tempToyVm is IDirection)) return false;

            // Dimensions cannot be inputs to another dimension, even though they may reduce to
            // points.
            if (tempToyVm is LinearDimensionToy || tempToyVm is AngularDimensionToy) return false;

            var validToy = true;
            foreach (var bucket in buckets)
            {
                var bucketToys = bucket.GetChildToysAndDrillContainers();

                // Only a bucket with exactly one input constrains the candidate. Empty buckets
                // accept anything that passed above, and full buckets are not checked here.
                if (bucketToys.Count == 1)
                {
                    var toyInBucket = bucketToys.First();

                    var firstToyInBucket = toyInBucket as Construction;
                    if (firstToyInBucket != null)
                    {
                        toyInBucket = firstToyInBucket.Behavior.MakeToy();
                    }
                    if (!(toyInBucket is IPointReducible)) validToy = tempToyVm is IDirection;
                    if (!(toyInBucket is IDirection)) validToy = tempToyVm is IPointReducible;

                    if (!validToy)
                        return false;
                }
            }
            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Constructions without a bucket are skipped. If none have one, nothing is copied and
            // no step follows.
            var inputBuckets = _dimensionHolder().Select(d => d.GetInputBucket()).Where(i => i != null).ToList();

            if (!inputBuckets.Any()) return null;
            var inputToy = ((IToyViewModel)selectedObjects[0]).GetToy();

            foreach (var bucket in inputBuckets)
            {
                // The selected toy's first holder is copied, so the same item is added to every
                // dimension's bucket.
                var cmd = new CopyCommand(Facade, new[] { inputToy.GetFirstHolderOfMe() }, bucket);

                await cmd.Run();
            }

            var steps = new List<IPromptStep>();
            foreach (var bucket in inputBuckets)
            {
                Toy p1, p2;
                var bucketToys = bucket.GetChildToysAndDrillContainers();
                // Two inputs that both reduce to points describe a corner angle, which needs a
                // third, apex point.
                if (bucketToys.Count == 2)
                {
                    p1 = bucketToys[0];
                    var firstToyInBucket = p1 as Construction;
                    if (firstToyInBucket != null)
                    {
                        p1 = firstToyInBucket.Behavior.MakeToy();
                    }

                    p2 = bucketToys[1];
                    var secondToyInBucket = p2 as Construction;
                    if (secondToyInBucket != null)
                    {
                        p2 = secondToyInBucket.Behavior.MakeToy();
                    }

                    if (p1 is IPointReducible && p2 is IPointReducible) //Corner Angle
                    {
                        steps.Add(new SelectDimensionApexInputStep(_dimensionHolder));
                    }
                }
            }

            // A follow-up is returned only when every bucket asked for an apex. In that case the
            // single apex step, which itself covers all dimensions through _dimensionHolder, is
            // the next step. Mixed cases return null.
            if (steps.Count == inputBuckets.Count)
            {
                return (steps[0]).Yield();
            }

            return null;
        }
    }
}

/*
 * A frame-wizard step that fills an input bucket with axis inputs: directions or items that reduce
 * to points, but never dimension toys. Each pick adds up to two selected objects. The step then
 * decides whether to keep prompting: it stops once the bucket holds more than the allowed count,
 * or when the first item does not reduce to a point. Undo re-enables repetition. Confirming with
 * nothing selected leaves the prompt when the bucket is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.Settings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectInputsForFrameFromAxesStep : AddToFrameWizardStep
    {
        /// <summary>
        /// Starts true for every new step and copy, is cleared by OnSelected and is set back by
        /// OnUndo.
        /// </summary>
        private bool _repeatable = true;

        public SelectInputsForFrameFromAxesStep(Func<Construction> frameConstructionFunc, Func<InputBucket> bucketFunc, Func<string> promptText) : base(frameConstructionFunc, bucketFunc, promptText)
        {
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectInputsForFrameFromAxesStep(_frameConstructionFunc, _bucket, _promptText);
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            //we need at least 1 toy in the bucket. The bucket could be empty if you uncheck a measurement in the left panel before pressing OK. Fixes TG-7393.
            if (!_bucket().GetDirectChildToys().Any())
                Facade.PromptingManager.ExitPrompt();
            return null;
        }

        protected override bool RepeatAfterSelection => _repeatable;

        protected override  bool IsSelectable(Toy candidateToy)
        {
            if (!base.IsSelectable(candidateToy))
                return false;

            // A construction is judged by the toy its behavior makes, so the checks below see the
            // resulting geometry type.
            if (candidateToy is Construction construction)
                candidateToy = construction.Behavior.MakeToy();

            if (!(candidateToy is PhysicalToy pt))
                return false;

            if (!(pt is IDirection) && !(pt is IPointReducible))
                return false;

            if (pt is AngularDimensionToy || pt is LinearDimensionToy )
                return false;

           
            //for 1 input, only allow reducible points (TG-2956)
            if (_bucket().GetDirectChildToys().Count() == 1)
            {
                //don't allow actual vectors
                if (!(pt is IPointReducible))
                {
                    return false;  
                }
            }

            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var bucket = _bucket();
            var vm = _frameConstructionFunc().GetViewModel<FrameConstructionViewModel>();
            // Considers at most two selected objects, and stops adding once the bucket already
            // holds more than two children; a bucket with three children gets nothing new.
            foreach (var selected in selectedObjects.Take(2))
            {
                if (bucket.Children.Count > 2)
                    break;

                await AddToBucket(selectionSource, bucket, selected);
            }

            var frameWiz = _frameConstructionFunc().Behavior as FrameWizardBehavior;
            
            // The allowed count is 0 for best-fit alignment or for the origin bucket, and 1
            // otherwise. So in the normal case a second input ends repetition, while in those two
            // cases the first input ends it.
            var availableBucketSize = ((frameWiz != null && frameWiz.TypedSettings.DesiredMethod == FrameWizardBehaviorSettings.FrameWizardMethod.BestFitAlignment) || vm.OriginBucket == bucket) ? 0 : 1; 
             
            if (bucket.Children.Count > availableBucketSize)
                _repeatable = false;

            // If the first input, or a construction's actual result, does not reduce to a point
            // (for example a pure direction), no more inputs are asked for.
            if (bucket.Children.Any())
            {
                var toy = bucket.Children[0].GetToy();
                if (toy is Construction construction)
                {
                    if (!(construction.GetActual() is IPointReducible))
                    {
                        _repeatable = false;
                    }
                }
                else if (!(toy is IPointReducible))
                {
                    _repeatable = false;
                }
            }

            return null;
        }

        protected override void OnUndo()
        {
            base.OnUndo();
            // After the base undo, repetition is allowed again even if an earlier pick had stopped
            // it.
            _repeatable = true;
        }
    }
}

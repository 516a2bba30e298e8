/*
 * Two prompt steps act when they begin rather than on a selection. SetConstructionMethodStep
 * applies one construction method to a fixed list of constructions.
 * SetFirstInvalidInputAsMeasurementTarget gathers the input cubbies under an input bucket and its
 * drill containers. If the chosen instrument is connected, it makes the first invalid input that
 * instrument's measurement target. When no input is invalid and the flag allows it, the bucket
 * itself becomes the target.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    public class SetConstructionMethodStep : PromptStepBase
    {
        private readonly List<Construction> _constructions;
        private readonly ConstructionMethod _method;

        public SetConstructionMethodStep(IEnumerable<Construction> constructions, ConstructionMethod method)
        {
            // Copied into a list at construction, so later changes to the passed sequence do not
            // reach the step. A copy of the step shares this list.
            _constructions = constructions.ToList();
            _method = method;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SetConstructionMethodStep(_constructions, _method);
        }
        protected override async Task OnBegin()
        {
            // The base begin logic runs before the command.
            await base.OnBegin();

            var command = new SetConstructionMethodCommand(Facade, _constructions, _method);
            await command.Run();
        }
    }

    public class SetFirstInvalidInputAsMeasurementTarget : PromptStepBase
    {
        private readonly System.Func<Toy> _inputBucket;
        private readonly bool _setBucketAsMeasurementIsNoInvalids;
        private readonly System.Func<Instrument> _instrumentToSet;

        public SetFirstInvalidInputAsMeasurementTarget(System.Func<Toy> inputBucket, System.Func<Instrument> instrumentToSet, bool setBucketAsMeasurementIsNoInvalids = false)
        {
            _inputBucket = inputBucket;
            _instrumentToSet = instrumentToSet;
            _setBucketAsMeasurementIsNoInvalids = setBucketAsMeasurementIsNoInvalids;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SetFirstInvalidInputAsMeasurementTarget(_inputBucket, _instrumentToSet, _setBucketAsMeasurementIsNoInvalids);
        }

        protected override async Task OnBegin()
        {
            // Nothing happens if the delegate returns no bucket; the delegate is invoked again at
            // each later use.
            if (_inputBucket.Invoke() == null) return;

            var allInputs = new List<Toy>
            {
                _inputBucket.Invoke()
            };
            // The scan covers the bucket itself plus the InputBucket containers returned by
            // GetSpecificChildToysAndDrillContainers.
            var allDrillContainers = _inputBucket.Invoke().GetSpecificChildToysAndDrillContainers<InputBucket>();
            allInputs.AddRange(allDrillContainers);
            List<UI.Interfaces.Data.IToyViewModel> allInvalidInputs = new List<UI.Interfaces.Data.IToyViewModel>();

            foreach (var i in allInputs)
            {
                // Each Cubby child whose toy is not itself an InputBucket adds its toy's view
                // model to the list.
                if (i.Children?.OfType<Cubby>().Any() == true)
                    allInvalidInputs.AddRange(i.Children?.OfType<Cubby>().Where(cubby => !(cubby.GetToy() is InputBucket)).Select(c => c.GetToy().GetViewModel(null)).ToList());
            }

            var toys = this.Facade.InstManager.ConnectedInstruments.Select(instTvm => instTvm.Toy);

            var instrumentToSet = _instrumentToSet.Invoke();
            // An instrument that is not among the connected instruments gets no target, and the
            // step ends.
            if (!toys.Contains(instrumentToSet))
                return;

            // The list holds every gathered non-bucket input. This picks the first whose IsValid
            // is false, in bucket-then-container order.
            var first = allInvalidInputs?.FirstOrDefault(i => !i.IsValid);
            
            if (first != null)
            {
                var command = new SetMeasurementTargetCommand(Facade, instrumentToSet,first.GetToy() as IMeasurementTarget, true);
                await command.Run();
            }
            else if (_setBucketAsMeasurementIsNoInvalids)
            {
                // Reached only when no gathered input is invalid and the flag was set; the bucket
                // itself then becomes the target.
                var command = new SetMeasurementTargetCommand(Facade, instrumentToSet, _inputBucket.Invoke() as IMeasurementTarget, false);
                await command.Run();
            }
        }
    }
}

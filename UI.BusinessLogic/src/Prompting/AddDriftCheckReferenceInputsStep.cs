/*
 * Prompt step that fills the nominal-targets child of the held alignment with copies of the
 * touchstone points from the enclosing point group measurement. It reads the alignment from the
 * holder, so the holder must already hold one, as AddBestFitRealignmentStep sets it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;


namespace UI.BusinessLogic.Prompting
{
    public class AddDriftCheckReferenceInputsStep : PromptStepBase
    {
        private readonly Func<PointGroupMeasurementCycle> cycle;
        private readonly ToyHolder<Alignment> _holder;


        public AddDriftCheckReferenceInputsStep(Func<PointGroupMeasurementCycle> cycleToy, ToyHolder<Alignment> holder)
        {
            _holder = holder;
            cycle = cycleToy;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddDriftCheckReferenceInputsStep(cycle, _holder);
        }

        protected async override Task OnBegin()
        {
            // The nominal-targets group is fetched or created. If it already has children, nothing
            // is copied, so running the step again does not duplicate points.
            var refGroup = _holder.Toy.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.NominalTargets);
            if (refGroup.Children.Any())
            {
                return;
            }

            // Only direct PointToy children of the touchstone bucket are copied; nested or other
            // toys are ignored.
            var points = cycle().GetFirstTypeInPathsToRoot<PointGroupMeasurement>().GetTouchstoneBucket().GetDirectChildToys().OfType<PointToy>().ToList();
            if (points.Any())
            {
                var cmd = new CopyCommand(Facade, points, refGroup, false, -1);
                await cmd.Run();
            }
        }
    }
}

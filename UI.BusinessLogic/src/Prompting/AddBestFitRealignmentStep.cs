/*
 * Prompt step that, when it begins, gets the point-group measurement cycle from the supplied
 * factory and runs a DriftCheckJumpAndAlignCommand on it and on its grandparent drift check. The
 * resulting alignment is stored in the shared holder for later steps. The cycle is fetched when
 * the step begins, not when it is built.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    public class AddBestFitRealignmentStep : PromptStepBase
    {
        private readonly Func<PointGroupMeasurementCycle> cycle;
        private readonly bool _scaleFree;
        private readonly ToyHolder<Alignment> _holder;


        public AddBestFitRealignmentStep(Func<PointGroupMeasurementCycle> cycleToy, bool scaleFree, ToyHolder<Alignment> holder)
        {
            cycle = cycleToy;
            _scaleFree = scaleFree;
            _holder = holder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // The copy shares the same cycle factory and holder, so copies publish to the same
            // alignment slot.
            return new AddBestFitRealignmentStep(cycle, _scaleFree, _holder);
        }

        protected async override Task OnBegin()
        {
            var pgmc = cycle();
            // The grandparent becomes null if it is not a DriftCheck, and it is passed on as is.
            var cmd = new DriftCheckJumpAndAlignCommand(Facade, pgmc, pgmc.GetParent().GetParent() as DriftCheck, _scaleFree);
            await cmd.Run();
            _holder.Toy = cmd.NewAlignment;
        }
    }
}

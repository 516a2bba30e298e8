/*
 * Opens the new-offset-planes dialog, built on the child that GetPrescribedChildOrAdd(12) returns
 * from the cross-section analysis. The step completes right away, because the show call runs on a
 * thread-pool task that is not awaited.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Prompting;
using GARSALIA.Data.Framework;

namespace UI.BusinessLogic.Prompting
{
    public class OpenMakeNewOffsetPlanes : PromptStepBase
    {
        private readonly CrossSectionAnalysis _crossSection;

        public OpenMakeNewOffsetPlanes(CrossSectionAnalysis crossSection)
        {
            _crossSection = crossSection;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new OpenMakeNewOffsetPlanes(_crossSection);
        }

        protected override async Task OnBegin()
        {
            var makeOffsetCopiesVm = new MakeNewOffsetPlanesViewModel(_crossSection.GetPrescribedChildOrAdd(12));
            Task.Run(() => makeOffsetCopiesVm.ShowAndForget());

            await StepComplete(null);
        }
    }
}

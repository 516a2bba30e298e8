/*
 * When the step begins, opens the make-offset-copies dialog for the given cut plane, built on the
 * child that GetPrescribedChildOrAdd(12) returns from the cross-section analysis. The step then
 * completes immediately.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Prompting;
using GARSALIA.Data.Framework;

namespace UI.BusinessLogic.Prompting
{
    public class OpenMakeCopiesDialogStep : PromptStepBase
    {
        private readonly PlaneToy _cutToyToCopy;
        private readonly CrossSectionAnalysis _crossSection;

        public OpenMakeCopiesDialogStep(PlaneToy cutToyToCopy, CrossSectionAnalysis crossSection)
        {
            _cutToyToCopy = cutToyToCopy;
            _crossSection = crossSection;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new OpenMakeCopiesDialogStep(_cutToyToCopy, _crossSection);
        }

        protected override async Task OnBegin()
        {
            var makeOffsetCopiesVm = new MakeOffsetCopiesViewModel(_crossSection.GetPrescribedChildOrAdd(12), false);
            makeOffsetCopiesVm.SetToy(_cutToyToCopy);
            // The dialog is shown on a thread-pool task that is not awaited, so StepComplete runs
            // without waiting for the dialog to close.
            Task.Run(() => makeOffsetCopiesVm.ShowAndForget());

            await StepComplete(null);
        }
    }
}

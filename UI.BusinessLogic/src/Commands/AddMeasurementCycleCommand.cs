/*
 * Adds a measurement cycle to a point-group measurement and makes it the selected cycle. Do
 * creates the cycle and sets up its play target through a nested command. When the measurement has
 * an instrument, it also sets that instrument's target to the cycle. Every selection change goes
 * through SetSelectedCycle, which records the prior selection into the shared field before
 * switching. Undo and Redo then move the selection around the base undo and redo.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddMeasurementCycleCommand : CommandWithToyResult<PointGroupMeasurementCycle>
    {
        private PointGroupMeasurementCycle _previousSelection;
        private readonly PointGroupMeasurement _ptGroupMeasurement;

        public AddMeasurementCycleCommand(IFacade facade, PointGroupMeasurement ptGroupMeasurement) : base(facade)
        {
            _ptGroupMeasurement = ptGroupMeasurement;
        }

        public override async Task Do()
        {
            // Auto-measure points name cycles with the pass noun; any other measurement uses the
            // check text, each with 1 appended.
            var name = _ptGroupMeasurement is AutoMeasurePoints ? Strings.Pass_Noun : Strings.Check;
            var newCub = _ptGroupMeasurement.AddMeasurementCycle(name + 1);
            AddToUndo(newCub);
            // The cubby's Data is the cycle itself; the cast assumes AddMeasurementCycle returns a
            // cycle there.
            var newCycle = (PointGroupMeasurementCycle) newCub.Data;

            var playCmd = new AddPlayMeasurementTargetCommand(Facade, newCycle);
            await DoNestedCommand(playCmd);

            var inst = _ptGroupMeasurement.GetInstrument();
            // Without an instrument, the cycle gets only the play target and no instrument target.
            if (inst != null)
            {
                SetMeasurementTargetCommand setMeasTargCMd = new SetMeasurementTargetCommand(Facade, inst, newCycle, true, false);
                await DoNestedCommand(setMeasTargCMd);                 
            }

            SetSelectedCycle(newCycle);
            
            RequestDirtSweep();
        }

        public override async Task Undo()
        {

            // Moves the selection off the new cycle before base undo removes it.
            SetSelectedCycle(_previousSelection);

            await base.Undo();
        }

        public override async Task Redo()
        {
            await base.Redo();
            // Runs after base redo so the recreated cycle exists before it is selected.
            SetSelectedCycle(NewToy);
        }

        public override string Description { get { return Strings.Add_Measurement_Cycle; } set { } }

        private void SetSelectedCycle(PointGroupMeasurementCycle newCycle)
        {
            // Waits for the view model because a freshly added cycle's owner may not be wrapped
            // yet.
            var ptGrpMeasVm = (IPointGroupMeasurementViewModel)Facade.WaitForToyToBeWrapped(_ptGroupMeasurement);//the ptGroupMeas could be an autoMeasPts, a wizMeas, or an alignment object
            _previousSelection = ptGrpMeasVm.MeasurementCycleViewModels.SelectedCycle;
            ptGrpMeasVm.MeasurementCycleViewModels.SelectedCycle = newCycle;
            Facade.RequestRefresh(ptGrpMeasVm);
        }
    }
}

/*
 * Changes the next measurement name held by an instrument's measurement controller as an undoable
 * command. Do records the controller's current name and sets the new one, while Undo and Redo
 * write back the old or the new name. Each step finds the controller anew through GetManager, then
 * asks the facade to refresh the name's display.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetNextMeasurementNameCommand : CommandBase
    {
        private readonly Instrument _instrument;
        private readonly string _newName;
        private string _oldName;

        public SetNextMeasurementNameCommand(IFacade facade, Instrument instrument, string newName) :
            base(facade)
        {
            _instrument = instrument;
            _newName = newName;
        }

        public override async Task Do()
        {
            IMeasurementController mgr = GetManager();
            // The old name is taken when Do runs, not at construction.
            _oldName = mgr.NextMeasurementName;
            SetName(mgr, _newName);
        }

        public override async Task Undo()
        {
            SetName(GetManager(), _oldName);
        }

        /// <summary>
        /// Redo does not reread the old name, so a later Undo still restores the name recorded by
        /// the first Do.
        /// </summary>
        public override async Task Redo()
        {
            SetName(GetManager(), _newName);
        }

        public override string Description
        {
            get { return Strings.ChangeNextMeasurementName; }
            set { }
        }

        private IMeasurementController GetManager()
        {
            // Unlike the feature-name command there is no global fallback, so a missing view model
            // always fails.
            var instVm = Facade.ViewModelForToy(_instrument) as IInstrumentToyViewModel;
            if (instVm == null)
                throw new CommandFailureException(Strings.UnableToSetNextMeasurementName);
            return instVm.MeasurementController;
        }

        /// <summary>
        /// Shared by Do, Undo and Redo. The display value is read for the refresh only after the
        /// name is assigned.
        /// </summary>
        private void SetName(IMeasurementController controller, string newName)
        {
            controller.NextMeasurementName = newName;
            Facade.RequestRefresh(controller.NextMeasurementNameDisplay);
        }
    }
}

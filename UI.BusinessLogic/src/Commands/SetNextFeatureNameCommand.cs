/*
 * Changes the name that the next feature will get, as an undoable command. The name lives on an
 * IMeasurementManager. That is the facade's global manager when no instrument is given, and the
 * instrument's measurement controller otherwise. Do records the manager's current name before
 * writing the new one, Undo writes the recorded name back and Redo writes the new one again. Each
 * write requests a refresh of the manager's name display.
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
    public class SetNextFeatureNameCommand : CommandBase
    {
        private readonly Instrument _instrument;
        private readonly string _newName;
        private string _oldName;

        public SetNextFeatureNameCommand(IFacade facade, Instrument instrument, string newName) :
            base(facade)
        {
            _instrument = instrument;
            _newName = newName;
        }

        public override async Task Do()
        {
            var mgr = GetManager();
            // The old name is read when Do runs, not in the constructor.
            _oldName = mgr.NextFeatureName;
            SetName(mgr, _newName);
        }

        public override async Task Undo()
        {
            SetName(GetManager(), _oldName);
        }

        public override async Task Redo()
        {
            SetName(GetManager(), _newName);
        }

        public override string Description
        {
            get { return Strings.ChangeNextFeatureName; }
            set { }
        }

        private IMeasurementManager GetManager()
        {
            if (_instrument == null)
                return Facade.MeasurementManager;

            var instVm = Facade.ViewModelForToy(_instrument) as IInstrumentToyViewModel;
            // An instrument without an instrument view model makes Do, Undo and Redo throw
            // CommandFailureException, rather than falling back to the global manager.
            if (instVm == null)
                throw new CommandFailureException(Strings.UnableToSetNextFeatureName);
            return instVm.MeasurementController;
        }

        private void SetName(IMeasurementManager mgr, string newName)
        {
            mgr.NextFeatureName = newName;
            Facade.RequestRefresh(mgr.NextFeatureNameDisplay);
        }
    }
}

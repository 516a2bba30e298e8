/*
 * Auto-connects an instrument after a file is opened. When the building contains instrument toys,
 * connect-on-open is enabled in the instrument default settings, and no unit test is running, it
 * takes the last instrument found and runs a ConnectInstrumentCommand for it as a nested command.
 * Undo delegates to that nested command if one was created.
 */
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using System.Collections.Generic;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Settings.Base;
using UI.Settings;


namespace UI.BusinessLogic.Commands {
    public class ConnectInstrumentFileOpenCommand : CommandBase {
        private ConnectInstrumentCommand _connectInstrumentCmd;
        public override string Description { get; set; } = "Connect Instrument File Open";

        public ConnectInstrumentFileOpenCommand(IFacade facade)
            : base(facade) {
        }

        public async override Task Do() {
            var insts = Building.Root.GetSpecificDescendentToys<Instrument>();
            if (!insts.Any()) {
                return;
            }

            if (!OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.InstrumentConnectOnFileOpen || Globals.InUnitTest) {
                return;
            }

            // the assumption is that there will only ever be 1 instrument when the app launches
            var instVm = insts.Last().GetViewModel(Facade) as InstrumentToyViewModel;
            // This returns when the view model is missing (null is not equal to false), when a
            // connection is already in progress, or when the instrument is already connected.
            if (instVm?.ConnectionInProgress != false || instVm.Connected) {
                return;
            }

            if (instVm.GetToy() is Instrument instToy) {
                _connectInstrumentCmd = new ConnectInstrumentCommand(Facade, new List<Instrument> { instToy });
                await DoNestedCommand(_connectInstrumentCmd);
            }
        }

        public async override Task Undo() {
            if (_connectInstrumentCmd != null) {
                await _connectInstrumentCmd.Undo();
            }
        }
    }
}

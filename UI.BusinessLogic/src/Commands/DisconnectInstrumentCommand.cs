/*
 * Holds a context-menu action that disconnects the selected instrument view models, and the
 * undoable command that does the disconnect. For each connected instrument, the command first
 * clears its measurement target through a nested SetMeasurementTargetCommand and then disconnects
 * it. When no instruments remain connected, it saves the measurement manager's projection plane
 * and mode and replaces them with the disconnected instrument's settings. Undo restores those
 * saved settings, reconnects the instruments through a nested ConnectInstrumentCommand, and undoes
 * the target commands.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Managers;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Commands {
    public class DisconnectInstrumentUserAction : UserAction {
        public DisconnectInstrumentUserAction(IFacade facade) : base(facade) { }
        public override string MenuTitle => Strings.Disconnect;
        public override int Priority => 920;

        protected async override Task OnExecute() {
            // Cast throws if any context view model is not an InstrumentToyViewModel.
            var instVm = ContextToyViewModels.Cast<InstrumentToyViewModel>().ToList();

            if (!CanDisconnect(instVm)) {
                return;
            }
            var instrs = instVm.Select(instVm => instVm.GetToy()).Cast<Instrument>().ToList();
            var disconnectCmd = new DisconnectInstrumentCommand(Facade, instrs, false, true);
            await disconnectCmd.Run();
        }

        protected override bool OnCanExecute() {
            return CanDisconnect(ContextToyViewModels.Cast<InstrumentToyViewModel>().ToList());
        }

        private static bool CanDisconnect(IEnumerable<InstrumentToyViewModel> insts) {
            // All returns true for an empty selection. Each selected instrument must have a live
            // view model and no connect or disconnect in progress.
            return insts.All(instVm => !instVm.DisconnectInProgress && !instVm.ConnectionInProgress && instVm.LiveInstrumentVM != null);
            //make sure we aren't in the process of disconnecting or connecting since it messes stuff up bad
        }
    }

    public class DisconnectInstrumentCommand : CommandBase {
        private PlaneToy _previousProjPlane;
        private ProjectionMode? _previousMode;
        /// <summary>
        /// When true, the command is forced to be not undoable at the end of Do.
        /// </summary>
        private readonly bool _connectionUnexpectedlyTerminated;
        private readonly bool _syncWithPlayToy;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DisconnectInstrumentCommand");
        private bool _canUndo;
        private readonly List<SetMeasurementTargetCommand> _setTgtCmds = new List<SetMeasurementTargetCommand>();

        public override string Description { get; set; } = Strings.Disconnect_From_Instrument;

        public DisconnectInstrumentCommand(IFacade facade, List<Instrument> instruments, bool connectionUnexpectedlyTerminated = false, bool syncWithPlayToy = true) : base(facade) {
            Instruments = instruments;
            _connectionUnexpectedlyTerminated = connectionUnexpectedlyTerminated;
            _syncWithPlayToy = syncWithPlayToy;
        }

        public List<Instrument> Instruments { get; set; }

        protected override bool Undoable => _canUndo;

        public async override Task Do() {
            foreach (var instrument in Instruments) {
                // Unlike the connect command, this looks up the existing view model instead of
                // waiting for the toy to be wrapped.
                var vm = Facade.ViewModelForToy(instrument);
                if (vm is not IInstrumentToyViewModel instVm) {
                    logger.Error("Viewmodel for instrument in ConnectInstrumentCommand was null!");
                    continue;
                }

                // Instruments that are not connected are skipped, and _canUndo becomes true only
                // if at least one is disconnected.
                if (instVm.Connected) {
                    _canUndo = true;
                    var setTgtCmd = new SetMeasurementTargetCommand(Facade, instrument, null, _syncWithPlayToy, false);
                    await DoNestedCommand(setTgtCmd);
                    _setTgtCmds.Add(setTgtCmd);

                    instVm.Disconnect();

                    // The count is checked after Disconnect. For example, disconnecting two
                    // connected instruments gives a count of 1 on the first pass (skipped) and 0
                    // on the second, which saves and replaces the settings.
                    if (Facade.InstManager.ConnectedInstruments.Count == 0) { //Last of the instruments, reset projection mode to off
                        _previousProjPlane = Facade.MeasurementManager.ProjectionSettings.ProjectionPlane;
                        _previousMode = Facade.MeasurementManager.ProjectionSettings.SelectedProjectionMode;
                        var plane = instVm.MeasurementController.ProjectionSettings.ProjectionPlane;
                        var mode = instVm.MeasurementController.ProjectionSettings.SelectedProjectionMode;
                        Facade.MeasurementManager.SetProjectionSettings(mode, plane);
                    }
                }

            }

            if (_connectionUnexpectedlyTerminated) {
                _canUndo = false; //because the user needs to be able to fix their connection parameters before connecting again
            }
        }

        public async override Task Undo() {
            // The saved settings are restored only if this command disconnected the last connected
            // instrument.
            if (_previousMode != null) {
                Facade.MeasurementManager.SetProjectionSettings((ProjectionMode)_previousMode, _previousProjPlane);
            }
            // All given instruments are reconnected; the connect command skips any that are
            // already connected.
            var connectCommand = new ConnectInstrumentCommand(Facade, Instruments);
            await DoNestedCommand(connectCommand);
            foreach (var setTgtCmd in _setTgtCmds) {
                await setTgtCmd.Undo();
            }
        }

        public async override Task Redo() {
            // Clearing first stops Do from appending a second set of target commands to the list
            // that Undo walks.
            _setTgtCmds.Clear();
            await Do();
        }
    }
}

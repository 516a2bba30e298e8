/*
 * Connects each given instrument through its toy view model, skipping ones already connected. It
 * records which instruments connected, which failed input validation, and a HUD status for each
 * attempted connect. Each successful connection gets the current projection settings copied onto
 * it and a queued SetMeasurementTargetCommand with a null target. Those queued commands run as
 * nested commands only after the whole loop, followed by a dirt sweep and a wait for each
 * connected instrument's live view model to settle. Undo reverses the target commands and runs a
 * DisconnectInstrumentCommand over the connected list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using GARSALIA.Logging;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using Strings = UI.Localization.Strings;

#nullable enable

namespace UI.BusinessLogic.Commands {
public class ConnectInstrumentCommand : CommandBase {
    /// <summary>
    /// Makes a repeated Do a no-op; it is cleared only by Undo or by a Connect exception.
    /// </summary>
    private bool _done;
    /// <summary>
    /// Set only when at least one instrument connects, so a run where nothing connected is not
    /// undoable.
    /// </summary>
    private bool _canUndo;
    private List<SetMeasurementTargetCommand> _setMeasurementTargets = new List<SetMeasurementTargetCommand>();
    public override string Description { get; set; } = Strings.Connect_To_Instrument;

    public ConnectInstrumentCommand(IFacade facade, List<Instrument> instruments)
        : base(facade) {
        Instruments = instruments;
    }

    public List<Instrument> Instruments { get; set; }

    public List<Instrument>? ConnectedInstruments { get; set; }
    public List<Instrument>? FailedToConnectInstruments { get; set; }

    protected override bool Undoable => _canUndo;

    /// <summary>
    /// Gets one entry per instrument that passed validation and reached Connect, whether or not
    /// Connect returned true.
    /// </summary>
    public List<(Instrument instrument, hudStatusType hudStatus)>? InstrumentsThatCanSwap { get; private set; }

    public override int?ProgressIndicatorDelay { get; } = 0;

    public async override Task Do() {
        if (_done) {
            return;
        }

        // The result lists are rebuilt on every run, so they describe this Do only.
        InstrumentsThatCanSwap = new List<(Instrument, hudStatusType)>();
        _done = true;
        _setMeasurementTargets = new List<SetMeasurementTargetCommand>();
        ConnectedInstruments = new List<Instrument>();
        FailedToConnectInstruments = new List<Instrument>();
        foreach (var instrument in Instruments) {
            // Instruments whose view model is not an InstrumentToyViewModel are logged and
            // skipped, and they appear in none of the result lists.
            var vm = Facade.WaitForToyToBeWrapped(instrument) as InstrumentToyViewModel;
            if (vm == null) {
                logger.Error("Viewmodel for instrument in ConnectInstrumentCommand was null!");
                continue;
            }

            // Instruments that are already connected are skipped entirely and add no list entries.
            if (!vm.Connected) {
                vm.ConnectionInProgress = true;
                var connectionAttributes = vm.ConnectionAttributes;

                var haveBadInputs = false;
                // Inputs are bad if any non-selectable parameter is invalid, or if a selection
                // exists and its parameter is invalid.
                if (connectionAttributes.hasConnectionParameters) {
                    if (connectionAttributes.parameters.Where(p => p is not ISelectableConnectionParameter).Any(c => !c.IsValid())) {
                        haveBadInputs = true;
                    } else if (connectionAttributes.Selected != null && !connectionAttributes.Selected.ConnectionParameter.IsValid()) {
                        haveBadInputs = true;
                    }
                }

                var result = false;
                StatusChangedEventArgs? statusChangedEventArgs = null;
                if (!haveBadInputs) {
                    logger.Debug("ConnectInstrumentCommand calling View Model Connect");
                    try {
                        result = vm.Connect(out _, out statusChangedEventArgs);
                    } catch {
                        // Clearing _done lets a later Do try again after the failure is turned
                        // into a CommandFailureException.
                        vm.ConnectionInProgress = false;
                        _done = false;
                        throw new CommandFailureException(Strings.Connection_Failure__Check_Configuration_);
                    }

                    if (result) {
                        _canUndo = true;
                        // Projection settings come from the primary HUD model's measurement
                        // controller, falling back to the measurement manager's. They are applied
                        // only when a mode is selected.
                        var pSettings = Facade.InstManager.PrimaryHudModel?.MeasurementController?.ProjectionSettings ?? Facade?.MeasurementManager.ProjectionSettings;
                        var mode = pSettings?.SelectedProjectionMode;
                        if (mode != null) {
                            var plane = pSettings?.ProjectionPlane;
                            vm.MeasurementController.SetProjectionSettings(mode.Value, plane);
                        }

                        _setMeasurementTargets.Add(new SetMeasurementTargetCommand(Facade, instrument, null, false, false));
                        ConnectedInstruments.Add(instrument);
                    } else {
                        // On a false result, pending instrument changes are awaited before the
                        // live view model is disposed and cleared.
                        await vm.LiveInstrumentVM.WaitForInstrumentChanges();
                        vm.LiveInstrumentVM.Dispose();
                        vm.LiveInstrumentVM = null;
                    }
                    //statusChangedEventArgs is an out parameter of Connect and stays null if Connect fails.
                    if (statusChangedEventArgs != null)
                    {
                        InstrumentsThatCanSwap.Add((instrument, statusChangedEventArgs.hudStat));
                    }
                    else
                    {
                        InstrumentsThatCanSwap.Add((instrument, hudStatusType.Disbanded));
                    }
                } else {
                    // Instruments with bad inputs never reach Connect. An instrument whose Connect
                    // returns false is not added here.
                    FailedToConnectInstruments.Add(instrument);
                }

                vm.ConnectionInProgress = false;
            }
        }

        // Targets are set only after every instrument has been tried, so a Connect exception
        // prevents all of them from running.
        foreach (var setMeasurementTargetCommand in _setMeasurementTargets) {
            await DoNestedCommand(setMeasurementTargetCommand);
        }
        RequestDirtSweep();
        // The direct cast throws if the wrapped view model is not an InstrumentToyViewModel,
        // unlike the soft cast in the loop.
        foreach (var inst in ConnectedInstruments) {
            var instVm = (InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(inst);
            await instVm.LiveInstrumentVM.WaitForInstrumentChanges();
        }
    }

    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ConnectInstrumentCommand");
    public async override Task Undo() {
        foreach (var setTgtCmd in _setMeasurementTargets) {
            await setTgtCmd.Undo();
        }

        // The list is copied so that the nested disconnect gets its own list.
        var disconnectCmd = new DisconnectInstrumentCommand(Facade, ConnectedInstruments.ToList(), false, true);
        await DoNestedCommand(disconnectCmd);
        _done = false;
        RequestDirtSweep();
    }

    public override bool BlockDuringExecution => true;
}
}

/*
 * Connects selected instruments to their live hardware and handles what happens after a connection
 * attempt. The menu action is enabled only when no selected instrument is connecting,
 * disconnecting or already live; it then connects each one in turn. ConnectInstrument runs the
 * connect command for one instrument, then offers a swap dialog or a connection-editing prompt
 * depending on the result. It finally clears the instrument's in-progress flag.
 * AddDefaultInstrument adds the instrument named in the default settings and may auto-connect it.
 * Both steps are grouped into a single undo entry.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using GARSALIA.Instruments.Interface;
using GARSALIA.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Interfaces.Settings.Instruments;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ConnectInstrumentUserAction : UserAction
    {
        public ConnectInstrumentUserAction(IFacade facade) : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            // Cast throws InvalidCastException if a selected view model is not an
            // InstrumentToyViewModel.
            var selectedInstruments = ContextToyViewModels.Cast<InstrumentToyViewModel>().ToList();
            if (CanConnect(selectedInstruments))
            {
                foreach (var selectedInstrument in selectedInstruments)
                {
                    await ConnectInstrument(selectedInstrument, Facade);
                }
            }
        }

        protected override bool OnCanExecute()
        {
            return CanConnect(ContextToyViewModels.Cast<InstrumentToyViewModel>().ToList());
        }

        /// <summary>
        /// All returns true for an empty sequence, so an empty selection counts as connectable.
        /// </summary>
        private static bool CanConnect(IEnumerable<InstrumentToyViewModel> insts)
        {
            return insts.All(instVm =>
                            !instVm.ConnectionInProgress && !instVm.DisconnectInProgress &&
                            instVm.LiveInstrumentVM == null);
        }

        /// <summary>
        /// Does nothing if no add-in matches the configured default instrument key.
        /// </summary>
        public static async Task AddDefaultInstrument(IFacade facade)
        {

            // find the info
            var instHelper = InstrumentManager.FindAddinInfo(
                OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.DefaultInstrumentKey);
            string modelId = instHelper?.ModelId;

            if (instHelper != null)
            {
                // Commands run while the grouper is open are gathered so they can be accepted
                // together as one undo entry.
                var grouper = new OperationGrouper(facade, Strings.Add_Instrument, true, null, null);
                AddInstrumentCommand addInstCmd = new AddInstrumentCommand(facade, modelId);

                await addInstCmd.Run();

                // check autoconnect

                if (OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.InstrumentAutoConnect && !Globals.InUnitTest)
                {
                    // The new toy is waited on until it has a view model, and that view model is
                    // then connected.
                    var inst = addInstCmd.NewToy;
                    await ConnectInstrument((InstrumentToyViewModel)facade.WaitForToyToBeWrapped(inst), facade);
                }

                // Throws if the group holds more than two undo entries, or none of them is an add
                // or connect command.
                if (grouper.DesiredRunner.Undoer.Undos.Count > 2 || !grouper.DesiredRunner.Undoer.Undos.Any(u => u.Command is AddInstrumentCommand || u.Command is ConnectInstrumentCommand))
                {
                    throw new System.InvalidOperationException("Should not capture more than 2 commands!! Captured the following: " + string.Join("\n", grouper.DesiredRunner.Undoer.Undos.Select(u => u.Command.GetType().Name)));
                }

                await grouper.Accept(false, false);
            }
        }

        /// <summary>
        /// Runs a connect command for this one toy, then handles instruments that failed, could be
        /// swapped, or did not end up connected.
        /// </summary>
        public static async Task ConnectInstrument(InstrumentToyViewModel selectedInstrument, IFacade facade)
        {
            var connectCommand = new ConnectInstrumentCommand(facade, selectedInstrument.Toy.YieldList());

            await connectCommand.Run();

            foreach (var inst in connectCommand.FailedToConnectInstruments)
            {
                // If the prompt for a failed instrument returns true, the method returns at once
                // and the later steps are not reached.
                if (await ((InstrumentToyViewModel)inst.GetViewModel(facade)).ModifyConnectionOrCancel())
                {
                    return;
                }
            }

            // The swap branch is taken only when some instrument reports RespOK, and never in unit
            // tests.
            if (connectCommand.InstrumentsThatCanSwap.Any(i => i.hudStatus == hudStatusType.RespOK) &&
                !Globals.InUnitTest)
            {
                var availableToSwap = connectCommand.InstrumentsThatCanSwap.Where(i => i.hudStatus == hudStatusType.RespOK)
                    .Select(i => i.instrument).ToList();

                if (availableToSwap.Any())
                {
                    foreach (var instrument in availableToSwap)
                    {
                        // Instruments that already have measurements are not swapped; the user
                        // gets a warning toast instead.
                        if (instrument.HasMeasurements())
                        {
                            ShowToastEvent? showToast = UserAction.Aggregator?.GetEvent<ShowToastEvent>();
                            var payload = new ExclamationShowToastPayload(Strings.SwapNotAllowedAfterMeasurementsTaken,
                                ToastSeverity.Warning)
                            { ToastTitle = Strings.SwapNotAllowed };
                            showToast?.Publish(payload);
                        }
                        else
                        {
                            InstrumentToyViewModel ivm = instrument.GetViewModel(facade) as InstrumentToyViewModel;
                            List<ConnectionAttributes> connectionParams = new List<ConnectionAttributes>();

                            // The add-in is loaded only to query its discoverable connection
                            // parameters, and it is unloaded whether or not loading succeeded.
                            var loader = new InstrumentConduit();
                            if (loader.LoadAddIn(ivm.AddInHelper.AddIn))
                            {
                                var availableConnectionParams = loader.GetDiscoverableConnectionParameters("");
                                if (availableConnectionParams != null)
                                {
                                    connectionParams.AddRange(availableConnectionParams);
                                }
                            }
                            loader.UnLoadAddIn();

                            // With no discoverable parameters this instrument is skipped and the
                            // remaining instruments are still processed.
                            if (!connectionParams.Any())
                            {
                                continue;
                            }

                            // One swap dialog is shown per eligible instrument, offering the
                            // discovered parameters.
                            var vm = new SwapInstrumentDialogViewModel(connectionParams, instrument);
                            await vm.Show();
                        }
                    }
                }
            }
            else if (connectCommand?.Instruments.Any(i => !connectCommand.ConnectedInstruments.Contains(i)) == true)
            {
                var mismatchInstruments = connectCommand.ConnectedInstruments.FindMismatchedElements(connectCommand.InstrumentsThatCanSwap
                    .Select(c => c.instrument)).ToList();
                foreach (var instrument in mismatchInstruments)
                {
                    // First throws if a mismatched instrument has no entry in
                    // InstrumentsThatCanSwap.
                    var status = connectCommand.InstrumentsThatCanSwap.First(i => i.instrument == instrument).hudStatus;
                    if (status == hudStatusType.Disbanded)
                    {
                        continue; //don't attempt to fix disbanded instruments, there is something wrong but they can't connect.
                    }

                    // Each non-disbanded mismatch prompts the user to modify the selected
                    // instrument's connection or cancel.
                    await selectedInstrument.ModifyConnectionOrCancel();
                }
            }
            // The flag is cleared and the adorner refreshed so the instrument's visuals reflect
            // the finished attempt.
            selectedInstrument.ConnectionInProgress = false;
            selectedInstrument.AdornerChanged();
        }

        public override string MenuTitle => Strings.Connect;

        public override int Priority => 920;
    }
}

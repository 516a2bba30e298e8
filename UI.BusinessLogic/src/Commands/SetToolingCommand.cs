/*
 * Sets or clears the active tooling on an instrument's live view model as an undoable command. The
 * constructor records the tooling that is active at that moment. Do applies the new tooling, or
 * none when it is null, and Undo applies the recorded one. SetToolingSettings first checks that
 * the tooling is usable for the current live instrument and throws CommandFailureException if not.
 * Then it activates the tooling, saves the tooling settings profile and requests a refresh of the
 * live view model. Do sets LastResult to false and stops when there is no live instrument view
 * model.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.Settings.SettingsModels;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetToolingCommand : CommandBase
    {
        public override sealed string Description { get; set; } = Strings.Set_Tooling_for_Selectable_Target;
        private readonly ToolingDefinition _newTooling;
        private readonly ToolingDefinition _prevTooling;
        public Instrument Instrument { get; }

        private LiveInstrumentViewModel LiveInstrumentVm
        {
            get
            {
                // The cast below yields null when the live instrument is of another type, and Do
                // treats that null as nothing to do.
                IInstrumentToyViewModel vm = Instrument.GetViewModel<IInstrumentToyViewModel>(Facade);
                return vm.LiveInstrument as LiveInstrumentViewModel;
            }
        }
        /// <summary>
        /// Sets the tooling on the instrument. Pass Null to turn off tooling settings.
        /// </summary>
        /// <param name="facade"></param>
        /// <param name="instrument"></param>
        /// <param name="newTooling">Leave null to turn off tooling settings</param>
        public SetToolingCommand(IFacade facade, Instrument instrument, ToolingDefinition newTooling) : base(facade)
        {
            Instrument = instrument;
            _newTooling = newTooling;
            // The previous tooling is null when there is no live view model or no current tooling,
            // so Undo then turns tooling off.
            _prevTooling = LiveInstrumentVm?.CurrentTooling?.ToolingDefinition;
        }

        private void SetToolingSettings(ToolingDefinition tooling)
        {
            InstrumentToyViewModel instrumentVm = Facade.WaitForToyToBeWrapped(Instrument) as InstrumentToyViewModel;

            // The check runs before anything changes, so a refused tooling leaves the active
            // tooling and the saved settings untouched.
            bool toolingUsable = ToolingDefinitionBindable.CheckIfToolingUsable(instrumentVm.LiveInstrumentVM, tooling);
            if (!toolingUsable)
                throw new CommandFailureException(Strings.Tooling_is_not_appropriate_for_current_instrument_configuration_);

            instrumentVm.LiveInstrumentVM.SetActiveTooling(tooling);
            // The settings profile is saved only after a usable tooling has been activated.
            OverwriteSettingsProfile<ToolingSettings>.Save();

            // The refresh target is looked up again here with a null facade argument, not taken
            // from instrumentVm above.
            LiveInstrumentViewModel liveVm = Instrument.GetViewModel<InstrumentToyViewModel>(null).LiveInstrumentVM;
            Facade.RequestRefresh(liveVm);
        }

        public override async Task Do()
        {
            if (LiveInstrumentVm == null)
            {
                LastResult = false;
                return;
            }
            SetToolingSettings(_newTooling);
        }

        public override async Task Undo()
        {
            SetToolingSettings(_prevTooling);
        }
    }
}

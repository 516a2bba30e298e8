/*
 * Flips automatic feature jump on an instrument's measurement controller and refreshes the
 * matching live view model property. Undo runs Do again, because flipping twice restores the
 * original setting.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ToggleAutoFeatureJumpCommand : CommandBase
    {
        private readonly Instrument _instrument;

        public ToggleAutoFeatureJumpCommand(IFacade facade, Instrument instrument) : base(facade)
        {
            _instrument = instrument;
        }

        public override async Task Do()
        {
            var instrumentVm = (InstrumentToyViewModel)Facade.ViewModelForToy(_instrument);
            // With no view model found, LastResult is set to false and nothing changes.
            if (instrumentVm == null)
            {
                LastResult = false;
                return;
            }

            instrumentVm.MeasurementController.AutoFeatureJumpEnabled = !instrumentVm.MeasurementController.AutoFeatureJumpEnabled;
            instrumentVm.LiveInstrumentVM.AutoFeatureJumpEnabled.ProcessorRefresh();
        }

        public override async Task Undo()
        {
            // Works only because Do toggles rather than setting a fixed value.
            await Do();
        }

        public override string Description
        {
            get => Strings.ToggleAutomaticFeatureJump;
            set { }
        }
    }
}

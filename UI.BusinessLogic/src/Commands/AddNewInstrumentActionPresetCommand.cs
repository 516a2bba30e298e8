/*
 * Undoable command that adds one action preset to the instrument configuration settings profile
 * under the model ID of the given view model, then asks that view model to refresh. Undo removes
 * the same preset and refreshes again. The view model is both the source of the model ID and the
 * thing refreshed, and the ID is read when Do or Undo runs rather than at construction.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace UI.BusinessLogic.Commands
{
    public class AddNewInstrumentActionPresetCommand : CommandBase
    {
        public InstrumentActionPreset NewPreset { get; }

        public SetInstrumentActionParametersViewModel RefreshableVm { get; }


        public AddNewInstrumentActionPresetCommand(IFacade facade, InstrumentActionPreset newPreset, SetInstrumentActionParametersViewModel refreshableVm) : base(facade)
        {
            NewPreset = newPreset;
            RefreshableVm = refreshableVm;
        }


        public async override Task Do()
        {
            // Do and Undo pass the same preset, model ID and flag, so removal mirrors this
            // addition exactly.
            OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>.Instance.AddActionPresetsForModelID(RefreshableVm.InstrumentModelId, NewPreset, true);
            RefreshableVm.ProcessorRefresh();
        }

        public async override Task Undo()
        {
            OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>.Instance.RemoveActionPresetsForModelID(RefreshableVm.InstrumentModelId, NewPreset, true);
            RefreshableVm.ProcessorRefresh();
        }

        public override string Description
        {
            get
            {
                return Strings.Add_Instrument_Parameter_Presets;
            }
            // Writes are discarded, so the description always comes from the localized string.
            set
            {
                // no-op
            }
        }
    }
}

/*
 * Inverse of the add-preset command: it reuses that command's model-ID lookup and view-model
 * refresh, but Do removes the preset and Undo adds it back.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Bindables.Instruments;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;

namespace UI.BusinessLogic.Commands
{
    public class DeleteInstrumentPresetCommand : AddNewInstrumentActionPresetCommand
    {
        public DeleteInstrumentPresetCommand(IFacade facade, InstrumentActionPreset newPreset, SetInstrumentActionParametersViewModel refreshableVm) : base(facade, newPreset, refreshableVm) { }

        public override Task Do()
        {
            return base.Undo();
        }

        public override Task Undo()
        {
            return base.Do();
        }

        public override string Description
        {
            get
            {
                return Strings.Delete_Instrument_Parameter_Presets;
            }
            set
            {
                // no-op
            }
        }
    }
}

/*
 * Changes the acquisition profile of one instrument's live view model as an undoable command. The
 * constructor records the profile that is current at that moment. Do applies the new profile's
 * instrument action, and Undo applies the recorded profile's action. The live view model is looked
 * up afresh on each access.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetAquisitionProfileCommand : CommandBase
    {
        private readonly Instrument _instrument;
        private readonly InstrumentActionViewModel _newProfile;
        private readonly InstrumentActionViewModel _prevProfile;

        /// <summary>
        /// Resolved on every read by waiting for the instrument's toy to be wrapped. It is null
        /// when the wrapper is not an InstrumentToyViewModel or has no live view model.
        /// </summary>
        private LiveInstrumentViewModel LiveInst
        {
            get
            {
                var toyVm = Facade.WaitForToyToBeWrapped(_instrument) as InstrumentToyViewModel;
                return toyVm?.LiveInstrumentVM;
            }
        }

        public override sealed string Description
        {
            get { return Strings.Set_Aquisition_Profile; }
            set { }
        }

        public SetAquisitionProfileCommand(IFacade facade, Instrument instrument,
            InstrumentActionViewModel newProfile) : base(facade)
        {
            _instrument = instrument;
            _newProfile = newProfile;
            // The previous profile is read at construction; like Do and Undo, this tolerates
            // a missing live view model.
            _prevProfile = LiveInst?.CurrentProfile;
        }

        public override async Task Do()
        {
            // With no live instrument view model Do returns without changing anything.
            if (LiveInst == null)
                return; // means nothing to do
            LiveInst.SetCurrentActionProfile(_newProfile.InstrumentAction);
        }

        public override async Task Undo()
        {
            // Like Do, Undo skips the change when the live view model is missing.
            LiveInst?.SetCurrentActionProfile(_prevProfile.InstrumentAction);
        }
    }
}

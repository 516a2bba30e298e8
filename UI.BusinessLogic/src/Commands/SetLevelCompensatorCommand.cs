/*
 * Turns the live instrument's level compensator on or off as an undoable command. Do writes the
 * requested value. Undo writes its negation, not a value read back from the instrument beforehand.
 * Each write is followed by a refresh request for the live instrument view model.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{

    public class SetLevelCompensatorCommand : CommandBase
    {

        private readonly bool _newValue;
        public Instrument Instrument { get; }

        /// <summary>
        /// The view models are resolved again on every access through the instrument, with a null
        /// facade argument, and are not cached.
        /// </summary>
        private InstrumentToyViewModel InstrumentVm => Instrument.GetViewModel<InstrumentToyViewModel>(null);

        private LiveInstrumentViewModel LiveInstrumentVm => InstrumentVm.LiveInstrumentVM;

        public SetLevelCompensatorCommand(IFacade facade, Instrument instrument, bool newValue) : base(facade)
        {
            _newValue = newValue;
            Instrument = instrument;
        }



        private void SetCompensator(bool value)
        {
            LiveInstrumentVm.LiveInstrument.SetLevelComp(value);
            Facade.RequestRefresh(LiveInstrumentVm);
        }

        public override async Task Do()
        {
            SetCompensator(_newValue);
        }

        public override async Task Undo()
        {
            SetCompensator(!_newValue);
        }

        public override string Description { get; set; }
    }
}

/*
 * Makes an instrument the primary HUD model on the instrument manager, as an undoable command. The
 * constructor captures the instrument that is primary at that moment. Do switches to the given
 * instrument and Undo switches back to the captured one. Both go through SetPrimaryHud, which
 * waits for the instrument's toy view model and sets LastResult to false when it is already the
 * primary one.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetActiveInstrumentCommand : CommandBase
    {
        private readonly Instrument _instrument;
        private Instrument _previousActive;

        public SetActiveInstrumentCommand(IFacade facade, Instrument instrument) : base(facade)
        {
            _instrument = instrument;
            // This is read when the command is built, not when Do runs, so Undo restores whichever
            // instrument was primary at construction.
            _previousActive = Facade.InstManager.PrimaryHudModel?.Toy;
        }


        private void SetPrimaryHud(Instrument instrument)
        {
            var toyVm = Facade.WaitForToyToBeWrapped(instrument) as InstrumentToyViewModel;
            if (Facade.InstManager.PrimaryHudModel == toyVm)
            {
                LastResult = false;
                return;
            }
            Facade.InstManager.PrimaryHudModel = toyVm;
        }

        public override async Task Do()
        {
            SetPrimaryHud(_instrument);
        }

        public override async Task Undo()
        {
            SetPrimaryHud(_previousActive);
        }

        public override string Description
        {
            get { return Localization.Strings.Set_Active_Instrument; }
            set { }
        }
    }
}

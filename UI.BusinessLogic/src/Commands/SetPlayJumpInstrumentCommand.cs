/*
 * Sets which instrument a play-jump toy jumps from and to, remembering the previous pair so Undo
 * can put it back. Do and Undo both go through SetData, which also reports the change to the
 * building.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;

using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetPlayJumpInstrumentCommand : CommandBase
    {
        private readonly Instrument _fromInstrument;

        private readonly Instrument _destinationInstrument;

        private readonly PlayJumpInstrument _playJumpInstrument;

        /// <summary>
        /// Captured in Do before the new values are written, and used only by Undo.
        /// </summary>
        private Instrument _previousFromInstrument;

        private Instrument _previousDestinationInstrument;

        public SetPlayJumpInstrumentCommand(IFacade facade, Instrument fromInstrument, Instrument destinationInstrument, PlayJumpInstrument playJumpInstrument) : base (facade)
        {
            _fromInstrument = fromInstrument;
            _destinationInstrument = destinationInstrument;
            _playJumpInstrument = playJumpInstrument;
        }

        private void SetData(Instrument fromInstrument, Instrument destinationInstrument)
        {
            _playJumpInstrument.SetData(fromInstrument);

            var fromInstrumentVm = fromInstrument?.GetViewModel<InstrumentToyViewModel>();
            var destinationInstrumentVm = destinationInstrument?.GetViewModel<InstrumentToyViewModel>();

            // A destination whose instrument view model has a different ModelId from the source's
            // is stored as null; two null instruments compare equal and pass through unchanged.
            if (fromInstrumentVm?.AddInHelper.ModelId != destinationInstrumentVm?.AddInHelper.ModelId)
                destinationInstrument = null;

            _playJumpInstrument.SetDestinationInstrument(destinationInstrument);
            RequestDirtSweep();

            // Tells the building the toy changed cosmetically only after both values are written.
            Facade.Building.OnToyCosmeticChange(_playJumpInstrument);
        }

        public override async Task Do()
        {
            _previousFromInstrument = _playJumpInstrument.GetData();
            _previousDestinationInstrument = _playJumpInstrument.GetDestinationInstrument();

            SetData(_fromInstrument, _destinationInstrument);
        }

        public override async Task Undo()
        {
            SetData(_previousFromInstrument, _previousDestinationInstrument);
        }

        public override string Description { get { return Strings.Set_Instrument_Jump_Target; } set { }}
    }
}

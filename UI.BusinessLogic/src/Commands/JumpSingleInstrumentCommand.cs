using GARSALIA.Data.Metrology;
using GARSALIA.Instruments.Interface;
using GARSALIA.Core;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Transfers live instrument state from one instrument to another for one jump instruction.
    /// </summary>
    class JumpSingleInstrumentCommand : CommandBase
    {
        public Instrument FromInstrument { get; }
        public Instrument DestinationInstrument { get; private set; }

        public override string Description { get; set; }

        public JumpSingleInstrumentCommand(IFacade facade, JumpInstrumentInstruction jumpInstrumentInstruction)
            : base(facade)
        {
            FromInstrument = jumpInstrumentInstruction.InstrumentFrom;
            DestinationInstrument = jumpInstrumentInstruction.InstrumentTo;
        }

        /// <summary>
        /// Actually do the jump by 
        /// 
        /// Get a new instrument in the project to jump into, if one was not previously specified.
        /// Copy the instrument transform then offset the instrument transform slightly so that it does not overlap with the instrument jumped from.
        /// Then actually jump virtually via the LiveInstrument.JumpInstrument() method, which copies the live model.
        /// If this is not done there will be conflict when both the FromInstrument and the Destination instrument use the same reference to the live instrument.
        /// A redrive or other attempt to sync the virtual instrument to real devices will not understand the software presentation of state.
        /// It is best to emmulate a real jump, which would not share live model references between FromInstrument and the DestinationInstrument. >
        /// </summary>
        public async override Task Do()
        {
            InstrumentToyViewModel instrumentFromVm = (InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(FromInstrument);
            if (instrumentFromVm == null)
            {
                throw new CommandFailureException(Localization.Strings.Need_an_instrument_to_jump_from_);
            }

            // A given destination must already be wrapped and must not be connected, because it
            // will receive the source's connection.
            if (DestinationInstrument != null)
            {
                var instrumentToVm = (InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(DestinationInstrument);
                if (instrumentToVm == null)
                {
                    throw new CommandFailureException(Localization.Strings.Need_an_instrument_to_jump_from_);
                }

                if (instrumentToVm.Connected)
                {
                    throw new CommandFailureException(Localization.Strings.Instrument_to_receive_connection_cannot_already_be_connected_before_jump_);
                }
            }

            if (DestinationInstrument == null)
            {
                var newInstrumentCmd = new AddInstrumentCommand(
                    Facade,
                    instrumentFromVm.InstrumentModelId,
                    FromInstrument.Name);
                await DoNestedCommand(newInstrumentCmd);
                // The added instrument takes the source's model and name, so the later model id
                // check passes.
                DestinationInstrument = newInstrumentCmd.NewToy;
            }

            //physically offset new instrument so it does not overlay the last
            NVector originalTranslation = FromInstrument.InstTrans.GetTranslation();
            // Shifts by 12 in X and Y from the source position, for example (100, 50, 0) becomes
            // (112, 62, 0), so the two instruments do not overlap on screen.
            var translation = new NVector(12, 12, 0);
            NVector newTranslation = originalTranslation + translation;
            DestinationInstrument.InstTrans.SetTranslation(newTranslation);

            // An unconnected source only gets a new positioned instrument; no live state moves.
            if (instrumentFromVm.Connected)
            {
                TransferConnectionToLiveInstrument(FromInstrument, DestinationInstrument);
            }

            RequestDirtSweep();
        }

        /// <summary>
        /// Actually undo the jump by
        /// 
        /// 
        /// Remove new instrument from the colony and apply the original transform, move live model back to the FromInsturment since
        /// the DestinationInstrument may be removed from the colony making its reference to LiveInstrument becomes obsolete.
        /// </summary>
        public async override Task Undo()
        {
            var instrumentToVm = (InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(DestinationInstrument);
            if (instrumentToVm == null)
            {
                throw new CommandFailureException(Localization.Strings.Need_an_instrument_to_jump_from_);
            }

            if (instrumentToVm.Connected)
            {
                // The connection is moved back before the nested add is undone, while the
                // destination still exists and holds the live model.
                TransferConnectionToLiveInstrument(DestinationInstrument, FromInstrument);
            }

            // Reversing in place means Redo's reverse restores forward order for re-adding the
            // instrument.
            _nestedCommands.Reverse();
            foreach (ICommandBase cmd in _nestedCommands)
            {
                await cmd.Undo();
            }
            RequestDirtSweep();
        }

        public async override Task Redo()
        {
            _nestedCommands.Reverse();
            foreach (ICommandBase cmd in _nestedCommands)
            {
                await cmd.Redo();
            }

            RequestDirtSweep();

            //originalToyVm physically added back via redo
            //get wrapper again
            InstrumentToyViewModel originalToyVm = (InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(FromInstrument);
            if (originalToyVm == null)
            {
                throw new CommandFailureException(Localization.Strings.Need_an_instrument_to_jump_from_);
            }

            //Redo Jump
            if (originalToyVm.Connected)
            {
                TransferConnectionToLiveInstrument(FromInstrument, DestinationInstrument);
            }
        }

        /// <summary>
        /// Transfer Live Instrument ViewModel from the instrument in the colony to the instrument that is brand new in the colony.
        /// </summary>
        /// <param name="fromInstrument"></param>
        /// <param name="toInstrument"></param>
        private void TransferConnectionToLiveInstrument(Instrument fromInstrument, Instrument toInstrument)
        {
            if (toInstrument == null)
            {
                throw new CommandFailureException(Localization.Strings.Command_Failure);
            }

            InstrumentToyViewModel newInstrumentVm = (InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(toInstrument);
            InstrumentToyViewModel fromInstrumentVm = (InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(fromInstrument);

            // A live model can only move between instruments of the same model id.
            if (newInstrumentVm.AddInHelper.ModelId != fromInstrumentVm.AddInHelper.ModelId)
            {
                throw new CommandFailureException(Localization.Strings.Mismatched_instruments_);
            }

            if (fromInstrumentVm?.JumpInstrument(newInstrumentVm) == true)
            {
                // The heads-up display follows the connection when it showed the source or showed
                // nothing.
                if (Facade.InstManager.PrimaryHudModel == null || (Facade.InstManager.PrimaryHudModel).Equals(fromInstrumentVm))
                {
                    Facade.InstManager.PrimaryHudModel = newInstrumentVm;
                }

                // Refreshes the receiving instrument's live view after the model moves.
                newInstrumentVm.LiveInstrumentVM.RequestModelUpdate();
            }
        }
    }
}

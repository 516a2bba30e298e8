/*
 * Deletes an instrument's most recent measurement. It pops the measurement history until it finds
 * a result that is not disconnected, deletes that toy's holder through a nested DeleteCommand, and
 * notifies the instrument's sound manager. Undo pushes the measurement back onto the history and
 * undoes the delete.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Logging;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class DeleteLastMeasurementCommand : CommandBase
    {
        private readonly IInstrumentToyViewModel _instrument;
        private DeleteCommand _deleteCmd;
        private Toy _measurementToDelete;

        public override string Description { get; set; } = Strings.DeleteLastMeasurementDescription;

        public DeleteLastMeasurementCommand(IFacade facade, IInstrumentToyViewModel instrument)
            : base(facade)
        {
            _instrument = instrument;
        }

        public async override Task Do()
        {
            var stack = _instrument.MeasurementController.MeasurementHistory;
            while (stack.Count > 0)
            {
                // Disconnected results popped on the way stay removed from the history, and Undo
                // does not push them back.
                var result = stack.Pop();
                if (!result.IsDisconnected())
                {
                    _measurementToDelete = result;
                    break;
                }
            }

            // If there are no measurements left in the history stack after popping off the disconnected results, then the command fails.
            if (_measurementToDelete == null)
            {
                // LastResult reports the failure to the caller; no delete is queued and no sound
                // is played.
                LastResult = false;
                return;
            }

            // The holder of the measurement is deleted, not the measurement toy itself.
            _deleteCmd = new DeleteCommand(Facade, _measurementToDelete.WhoHoldsMe, DeletionMode.Default);
            await DoNestedCommand(_deleteCmd);
            _instrument.SoundManager.OnLastMeasurementDeleted();
            RequestDirtSweep();
        }

        public async override Task Undo()
        {
            _instrument.MeasurementController.MeasurementHistory.Push(_measurementToDelete);
            if (_deleteCmd != null)
            {
                await _deleteCmd.Undo();
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // The nested delete command is owned here and disposed along with this command.
            _deleteCmd?.Dispose();
        }
    }
}

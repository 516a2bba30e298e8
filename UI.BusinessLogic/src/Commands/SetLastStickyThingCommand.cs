/*
 * Undoable command that swaps the LastStickyThing held by an instrument's measurement controller,
 * which it reaches through the instrument's wrapped view model. Do stores the old value in
 * _previousStickyThing before writing the new one, and Undo writes the stored value back, so Undo
 * needs Do to have run first.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetLastStickyThingCommand : CommandBase
    {
        private readonly Instrument _instrument;
        private object _previousStickyThing;
        private readonly object _newStickyObject;

        public SetLastStickyThingCommand(IFacade facade, Instrument instrument, object newStickyObject)
            : base(facade)
        {
            _newStickyObject = newStickyObject;
            _instrument = instrument;
        }

        public override async Task Do()
        {
            // A null instrument fails the command before any value is read or stored.
            if (_instrument == null)
            {
                throw new CommandFailureException(Strings.Command_Failure);
            }

            // Blocks until the instrument has been wrapped in a view model, whose measurement
            // controller holds the sticky value.
            var instVM = (InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(_instrument);
            var measurementController = instVM.MeasurementController;
            _previousStickyThing = measurementController.LastStickyThing;
            measurementController.LastStickyThing = _newStickyObject;
        }

        public override async Task Undo()
        {
            var instVM = (InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(_instrument);
            var measurementController = instVM.MeasurementController;
            measurementController.LastStickyThing = _previousStickyThing;
        }

        public override string Description
        {
            get => string.Empty;
            set
            {
                //Purposely left emptys
            }
        }
    }
}

/*
 * Clears the measurement target of every instrument view model whose target is one of the toys
 * being deleted. Do builds one SetMeasurementTargetCommand per such instrument, passing null and
 * whether that instrument is the primary HUD model, then runs each as a nested command. Undo runs
 * the Undo of those commands in the order they were built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class DeletingMeasurementTargetVm : CommandBase
    {
        /// <summary>
        /// Stays null until Do gets past its empty check, so an Undo before that does nothing.
        /// </summary>
        List<ICommandBase> _setMeasurementTargetCommands;

        public override string Description { get; set; } = Strings.Delete_Measurement_Target_from_Instruments;

        public DeletingMeasurementTargetVm(IFacade facade, IEnumerable<Toy> toysToDelete) : base(facade)
        {
            // ToList copies the input, so later changes to the caller's sequence don't change
            // which toys are checked.
            ToysToDelete = toysToDelete.ToList();
        }

        public IEnumerable<Toy> ToysToDelete { get; set; }
        public override async Task Do()
        {
            if (ToysToDelete == null || !ToysToDelete.Any())
            {
                return;
            }

            var instruments = Facade.AllToyViewModelsOfType<IInstrumentToyViewModel>();
            _setMeasurementTargetCommands = new List<ICommandBase>();
            foreach (var instVm in instruments)
            {
                // A target that is not a Toy becomes null here and is not matched unless the list
                // holds null.
                if (ToysToDelete.Contains(instVm.MeasurementController.MeasurementTarget as Toy))
                {
                    var primary = instVm == Facade.InstManager.PrimaryHudModel;
                    var setMeasurementTargetCommand =
                        new SetMeasurementTargetCommand(Facade, instVm.Toy, null, primary);

                    _setMeasurementTargetCommands.Add(setMeasurementTargetCommand);
                }
            }

            if (_setMeasurementTargetCommands.Any())
            {
                foreach (var command in _setMeasurementTargetCommands)
                {
                   await DoNestedCommand(command);
                }
            }
        }

        public override async Task Undo()
        {
            if (_setMeasurementTargetCommands != null && _setMeasurementTargetCommands.Any())
            {
                foreach (var command in _setMeasurementTargetCommands)
                {
                    await command.Undo();
                }
            }
        }
    }
}

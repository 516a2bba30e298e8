/*
 * Makes a measurement that other commands already performed undoable as one step by holding those
 * commands, the cubbies the measurement created, and the measurement controller's target,
 * projection plane and next names from before and after it. Undo puts the controller back to the
 * starting values, undoes the held commands, then deletes the created cubbies. Redo restores the
 * cubbies, redoes the held commands, then applies the ending values. Both Undo and Redo reverse
 * the shared command list in place, and Redo relies on a delete command that only Undo creates, so
 * the two must alternate, starting with Undo.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Localization;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Records measurements that other commands already added, so they can be undone and redone as
    /// one step; Do does nothing.
    /// </summary>
    public class MeasurementAutoAddedCommand : CommandBase
    {
        /// <summary>
        /// Undo and Redo reverse this list in place, so its order flips on every call.
        /// </summary>
        private readonly List<ICommandBase> _autoCommands;
        /// <summary>
        /// Removed as one group by a single DeleteCommand on Undo.
        /// </summary>
        private readonly List<Cubby> _createdCubbies;
        private DeleteCommand _deleteCmd;
        private readonly Instrument _instrument;
        private readonly string _startingFeatureName;
        private readonly string _endingFeatureName;
        private readonly string _startingMeasurementName;
        private readonly string _endingMeasurementName;
        private readonly IMeasurementTarget _startingMeasurementTarget;
        private readonly IMeasurementTarget _endingMeasurementTarget;
        /// <summary>
        /// Only Current is read, and it is read when Undo or Redo runs, not when the command is
        /// built.
        /// </summary>
        private readonly ConstructionHelper<PlaneToy> _startingProjectionPlane;
        private readonly ConstructionHelper<PlaneToy> _endingProjectionPlane;
        private readonly PlayToy _startingPlayToy;
        private readonly PlayToy _endingPlayToy;

        public MeasurementAutoAddedCommand(
            IFacade facade,
            Instrument instrument,
            IEnumerable<ICommandBase> autoCommands,
            IEnumerable<Cubby> createdCubbies,
            string startingFeatureName,
            string endingFeatureName,
            string startingMeasurementName,
            string endingMeasurementName,
            IMeasurementTarget startingMeasurementTarget,
            IMeasurementTarget endingMeasurementTarget,
            ConstructionHelper<PlaneToy> startingProjectionPlane,
            ConstructionHelper<PlaneToy> endingProjectionPlane,
            PlayToy startingPlayToy,
            PlayToy endingPlayToy)
            : base(facade)
        {
            _instrument = instrument;
            // ToList gives this command its own list, so the in-place reversals never change the
            // caller's sequence.
            _autoCommands = autoCommands.ToList();
            _createdCubbies = createdCubbies.ToList();
            _startingFeatureName = startingFeatureName;
            _endingFeatureName = endingFeatureName;
            _startingMeasurementName = startingMeasurementName;
            _endingMeasurementName = endingMeasurementName;
            _startingMeasurementTarget = startingMeasurementTarget;
            _endingMeasurementTarget = endingMeasurementTarget;
            _startingProjectionPlane = startingProjectionPlane;
            _endingProjectionPlane = endingProjectionPlane;
            _startingPlayToy = startingPlayToy;
            _endingPlayToy = endingPlayToy;
        }

        public override async Task Do()
        {
            return;
        }

        public override async Task Undo()
        {
            // The view model is looked up on every call; without one, Undo throws before any
            // controller state or command is touched.
            var instVm = Facade.ViewModelForToy(_instrument) as IInstrumentToyViewModel;
            if (instVm == null)
            {
                throw new CommandFailureException(Strings.UnableToUndoRedoMeasurement);
            }

            IMeasurementController controller = instVm.MeasurementController;
            // Restores the controller's target, projection plane and next names to their state
            // before the measurement.
            controller.SetMeasurementTarget(_startingMeasurementTarget);
            // The plane applied is whatever the helper reports as Current at this moment.
            controller.ProjectionSettings.ProjectionPlane = _startingProjectionPlane.Current;
            controller.NextFeatureName = _startingFeatureName;
            controller.NextMeasurementName = _startingMeasurementName;
            // In-place reverse undoes the auto commands newest first, and the matching reverse in
            // Redo restores their original order.
            _autoCommands.Reverse();
            foreach (ICommandBase c in _autoCommands)
            {
                await c.Undo();
            }

            // Refreshes the display entries so the restored next names are shown.
            Facade.RequestRefresh(controller.NextFeatureNameDisplay);
            Facade.RequestRefresh(controller.NextMeasurementNameDisplay);
            // The delete of created cubbies is built on the first Undo; later undos redo that same
            // delete.
            if (_deleteCmd == null)
            {
                _deleteCmd = new DeleteCommand(Facade, _createdCubbies, DeletionMode.Default);
                // Runs as a nested command, so later undos can simply redo this same delete.
                await DoNestedCommand(_deleteCmd);
            }
            else
            {
                await _deleteCmd.Redo();
            }

            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            // Assumes Undo ran first and created _deleteCmd; undoing the delete restores the
            // cubbies before the auto commands are redone.
            await _deleteCmd.Undo();

            var instVm = Facade.ViewModelForToy(_instrument) as IInstrumentToyViewModel;
            if (instVm == null)
            {
                throw new CommandFailureException(Strings.UnableToUndoRedoMeasurement);
            }

            // With held commands A and B, Undo reverses the list to B, A and undoes B then A; this
            // reverse makes it A, B again, so A is redone before B.
            _autoCommands.Reverse();
            foreach (ICommandBase cmd in _autoCommands)
            {
                await cmd.Redo();
            }

            IMeasurementController controller = instVm.MeasurementController;
            // Puts the controller back to its state after the measurement, as it was when this
            // command was recorded.
            controller.SetMeasurementTarget(_endingMeasurementTarget);
            // As in Undo, the ending plane comes from the helper's Current value at redo time.
            controller.ProjectionSettings.ProjectionPlane = _endingProjectionPlane.Current;
            controller.NextFeatureName = _endingFeatureName;
            controller.NextMeasurementName = _endingMeasurementName;

            Facade.RequestRefresh(controller.NextFeatureNameDisplay);
            Facade.RequestRefresh(controller.NextMeasurementNameDisplay);
            // Requested after the controller and both name displays are updated.
            RequestDirtSweep();
        }

        /// <summary>
        /// Has no default, so it stays null unless a caller sets it.
        /// </summary>
        public override string Description { get; set; }
    }
}

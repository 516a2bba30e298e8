/*
 * Runs an automatic measurement over a number of passes. Each pass adds a measurement cycle to the
 * point group measurement as a nested command, then drives to and measures every point toy under
 * its touchstone bucket into that new cycle, and then waits the configured delay. A status message
 * is posted at construction and before each nested step. The command can be cancelled between
 * passes. Undo and Redo act only on the recorded add-cycle commands.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class StartMultiPassMeasurementCommand : CommandBase
    {
        #region Member Data
        private readonly PointGroupMeasurement _toy;
        private readonly int _numPasses;
        private readonly double _delay;
        /// <summary>
        /// Only the add-cycle command of each pass is kept, including passes finished before a
        /// cancellation.
        /// </summary>
        private List<ICommandBase> _addCycles = new List<ICommandBase>();
        #endregion

        #region Constructor
        public StartMultiPassMeasurementCommand(IFacade facade, PointGroupMeasurement toy, int numberOfPasses, double delayBetweenPasses) : base(facade)
        {
            _toy = toy;
            _numPasses = numberOfPasses;
            _delay = delayBetweenPasses;

            // Posts the in-progress status when the command is built, before Do runs.
            StatusUpdater.Update(string.Format(Strings._0__in_progress___, Strings.Automeasure), Strings.Please_Wait___);

        }
        #endregion

        #region Overrides of CommandBase
        public override async Task Do()
        {
            for (int n = 0; n < _numPasses; n++)
            {
                // The token is checked here only before a pass starts. With no token, the passes
                // run to the end.
                if (CancelToken?.IsCancellationRequested ?? false)
                {
                    break;
                }

                var addcycle = new AddMeasurementCycleCommand(Facade, _toy);
                _addCycles.Add(addcycle);
                StatusUpdater.Update(string.Format(Strings._0__in_progress___, addcycle.Description));
                Task addCycle = DoNestedCommand(addcycle);
                await addCycle;
                // Point toys are gathered again after each cycle is added and handed, together
                // with the new cycle, to the measure command.
                var pointToys = _toy.GetTouchstoneBucket().GetSpecificChildToysAndDrillContainers<PointToy>();
                var takeMeasurements = new DriveToPointAndMeasureInCycleCommand(Facade, _toy.GetInstrument(), pointToys, addcycle.NewToy, true);
                StatusUpdater.Update(string.Format(Strings._0__in_progress___, takeMeasurements.Description));
                Task measureAll = DoNestedCommand(takeMeasurements);
                await measureAll;
                // Converts seconds to milliseconds, truncating, so 1.5 becomes 1500 and 0.0004
                // becomes 0. The wait also follows the final pass.
                await Task.Delay((int) (_delay * 1000));
            }
        }

        public override async Task Undo()
        {
            // Reverses the list in place so the last pass is undone first. Redo reverses it back
            // into pass order, so the stored order depends on Undo and Redo alternating.
            _addCycles.Reverse();
            foreach (var pass in _addCycles)
            {
                await pass.Undo();
            }
        }

        public override async Task Redo()
        {
            _addCycles.Reverse();
            foreach (var pass in _addCycles)
            {
                await pass.Redo();
            }
        }

        public override bool IsCancelable => true;

        public override string Description
        {
            get => Strings.Automeasure;
            set { }
        }
        #endregion

    }
}

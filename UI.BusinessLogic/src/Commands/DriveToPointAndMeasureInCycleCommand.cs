/*
 * Drives an instrument to each given point in turn and takes a measurement there, within a
 * point-group measurement cycle. Do checks that the cycle and instrument exist and are wrapped. It
 * then starts a background watcher that polls for cancellation and asks the live instrument to
 * stop driving. It deletes earlier result entities for the chosen points and sets the cycle as the
 * measurement target, then loops over the points. The watcher stops once allDone is set at the
 * end. The command can be cancelled but not undone.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class DriveToPointAndMeasureInCycleCommand : CommandBase
    {
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger(nameof(DriveToPointAndMeasureInCycleCommand));

        public Instrument Instrument { get; }
        public PointGroupMeasurementCycle Cycle { get; }
        public override string Description { get; set; } = Strings.DriveToPointAndMeasureInCycleCommand_Description_Drive_to_point_and_measure;
        private readonly List<PointToy> _points;
        private readonly bool _autoMeasure;
        public override int? ProgressIndicatorDelay { get; } = 0; // overrides to set how long a wait ring will appear before the command is done

        public DriveToPointAndMeasureInCycleCommand(IFacade facade, Instrument instrument, List<PointToy> points, PointGroupMeasurementCycle cycle, bool autoMeasure = false)
            : base(facade)
        {
            _points = points;
            _autoMeasure = autoMeasure;
            Instrument = instrument;
            Cycle = cycle;
        }

        /// <summary>
        /// Adding #region section to shrink task which is too large and not easily readable
        /// </summary>
        public async override Task Do()
        {
            // Missing inputs are reported through LastResult, not an exception.
            if ((Cycle == null) || (Instrument == null))
            {
                LastResult = false;
                return;
            }

            // The cycle must wrap to its view model; otherwise the command ends with LastResult
            // false.
            var cycle = Facade.WaitForToyToBeWrapped(Cycle) as PointGroupMeasurementCycleViewModel;
            if (cycle == null)
            {
                LastResult = false;
                return;
            }

            // Tells the watcher task to stop. It is set only after every point has been handled
            // and instrument changes have been awaited.
            ManualResetEventSlim allDone = new ManualResetEventSlim(false);
            // The task is discarded and runs alongside the drive loop, so a cancel request can
            // interrupt a drive already under way; the per-point check below only acts between
            // points.
            _ = Task.Run(
                async () =>
                {
                    while (!allDone.IsSet)
                    {
                        if (CancelToken?.IsCancellationRequested ?? false)
                        {
                            // A cancel the instrument accepts ends the watcher. A refused cancel
                            // throws inside this background task, not in Do.
                            if (Instrument.GetViewModel<InstrumentToyViewModel>(Facade).LiveInstrumentVM.CancelDriveToPoint())
                            {
                                break;
                            }
                            else
                            {
                                throw new InvalidOperationException();
                            }
                        }

                        // Polls every 50 ms until allDone is set or a cancel succeeds.
                        await Task.Delay(50);
                    }
                    return;
                }
                );

            var instrumentVm = Facade.WaitForToyToBeWrapped(Instrument) as InstrumentToyViewModel;
            // A disconnected instrument or cycle cancels the token, which makes the watcher ask
            // the instrument to stop, and then fails the command.
            if (Instrument.IsDisconnected() || Cycle.IsDisconnected())
            {
                LastResult = false;
                CancelToken.Cancel();
                throw new InvalidOperationException();
            }

            #region clean up setution
            // Gathers earlier result entities of each point that already has a result item in the
            // cycle, so remeasuring starts from an empty result.
            var itemsToDelete = new List<Toy>();
            foreach (var pt in _points)
            {
                var pItem = Cycle.CycleResultItems?.FirstOrDefault(r => r.Nominal == pt.GetToy());
                if (pItem != null)
                {
                    itemsToDelete.AddRange(pItem.EntitiesToDelete);
                }
            }

            itemsToDelete.Distinct().ToList();
            // Deletes the first holder of each gathered entity rather than the entity itself.
            DeleteCommand deleteCmd =
                new DeleteCommand(
                    Facade,
                    itemsToDelete.Select(t => t.GetFirstHolderOfMe()),
                    DeletionMode.Default);
            await DoNestedCommand(deleteCmd);
            // Runs after the deletion, so the cycle is the instrument's measurement target before
            // any point is measured.
            await DoNestedCommand(new SetMeasurementTargetCommand(Facade, Instrument, Cycle));
            #endregion

            // Prepared once for all points, before the loop.
            instrumentVm.LiveInstrument.PrepareInstrumentForDrivenMeasurement();

            foreach (var pt in _points)
            {
                // Stops between points when cancelled; points not yet reached are left unmeasured.
                if (CancelToken?.IsCancellationRequested == true)
                {
                    break;
                }

                GARSALIA.Instruments.Interface.LiveInstrumentInterface liveInstr = (instrumentVm.LiveInstrument as LiveInstrumentViewModel).LiveInstrument;
                // A failed drive is only logged, no measurement is taken, and the loop moves on to
                // the next point.
                if (PointInstrumentCommand.DriveFromWorldPoint(Facade, Instrument, liveInstr, pt.Point))
                {
                    logger.Info("LastDriveSuccessful=true");
                    liveInstr.TakeMeasurement();
                    logger.Info("Done Taking Measurement");
                }
                else
                {
                    logger.Info("LastDriveSuccessful=false");
                }
            }

            // Waits for pending instrument changes before releasing the watcher.
            await instrumentVm.LiveInstrumentVM.WaitForInstrumentChanges();


            allDone.Set();
        }

        protected override bool Undoable => false;
        public override bool IsCancelable => true;
    }

}

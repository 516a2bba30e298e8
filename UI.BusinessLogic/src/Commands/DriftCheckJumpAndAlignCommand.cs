/*
 * Jumps the drift check's instrument into a newly added instrument, adds a best-fit alignment on
 * that new instrument, and copies the cycle's latest target observations into the alignment as
 * measurements taken by the new instrument. Do runs the jump and then the alignment as nested
 * commands in that order, because the alignment is built on the instrument the jump produces. Undo
 * reverses them in the opposite order and Redo replays them forward. The configured alignment is
 * exposed through NewAlignment.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using System.Threading.Tasks;
using System.Linq;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// forward-referencing jumpinstcommand and addaligncommand, and associating the new measured values with the drift check alignment.
    /// </summary>
    public class DriftCheckJumpAndAlignCommand : CommandBase
    {
        /// <summary>
        /// Kept so Undo and Redo can reach the same nested jump; it stays null when Do returned
        /// early.
        /// </summary>
        private JumpInstrumentCommand _jumpInstCmd;
        private AddAlignmentCommand _addAlignmentCmd;

        public override string Description { get; set; } = Strings.Jump_Instrument_and_BestFit_Align;

        public DriftCheckJumpAndAlignCommand(IFacade facade, PointGroupMeasurementCycle cycle, DriftCheck driftCheck, bool scaleFree)
            : base(facade)
        {
            Cycle = cycle;
            Drift = driftCheck;
            ScaleFree = scaleFree;
        }

        /// <summary>
        /// Copied into the best-fit settings' VaryScale flag when the alignment is configured.
        /// </summary>
        private bool ScaleFree { get; set; }
        private DriftCheck Drift { get; set; }
        /// <summary>
        /// Source of the measured toys whose last observations are copied into the new alignment.
        /// </summary>
        private PointGroupMeasurementCycle Cycle { get; set; }
        private Instrument NewInstrument { get; set; }
        /// <summary>
        /// The instances if best fit alignment created in the drift check.
        /// </summary>
        public Alignment NewAlignment { get; private set; }

        /// <summary>
        /// Returns without running any nested command when no drift check was given, so Undo then
        /// has no nested command to undo.
        /// </summary>
        public async override Task Do()
        {
            if (Drift == null)
            {
                return;
            }

            Instrument sourceInstrument = Drift.GetInstrument();
            // A one-item list with no destination, so the jump adds a new instrument of the same
            // model instead of reusing an existing one.
            _jumpInstCmd = new JumpInstrumentCommand(Facade, JumpInstrumentInstruction.GetJumpInstructionsToNewInstruments(new System.Collections.Generic.List<Instrument>() { sourceInstrument }));

            await DoNestedCommand(_jumpInstCmd);

            // Index 0 is the only result, because exactly one jump instruction was built above.
            NewInstrument = _jumpInstCmd.DesinationResults[0];

            _addAlignmentCmd = new AddAlignmentCommand(Facade, NewInstrument, new AlignmentBestFit());

            await DoNestedCommand(_addAlignmentCmd);

            Alignment newAlignment = _addAlignmentCmd.AlignmentToy;
            // Configured before being stored in NewAlignment, so readers of that property see the
            // scale setting and copied measurements already in place.
            ConfigureAlignment(newAlignment, NewInstrument);
            NewAlignment = newAlignment;
            RequestDirtSweep();
        }

        public async override Task Undo()
        {
            // Undoes in the reverse of Do's order: the alignment goes first, since it was added on
            // the instrument the jump created.
            if (_addAlignmentCmd != null)
            {
                await _addAlignmentCmd.Undo();
            }

            if (_jumpInstCmd != null)
            {
                await _jumpInstCmd.Undo();
            }
        }

        public async override Task Redo()
        {
            // Replays in Do's order, jump before alignment, so the alignment's instrument exists
            // again first.
            if (_jumpInstCmd != null)
            {
                await _jumpInstCmd.Redo();
            }

            if (_addAlignmentCmd != null)
            {
                await _addAlignmentCmd.Redo();
            }
            RequestDirtSweep();
        }

        protected async void ConfigureAlignment(Alignment alignment, Instrument newInstrument)
        {
            if (alignment == null)
            {
                return;
            }

            // An alignment whose behavior is not best fit keeps its scale setting unchanged.
            AlignmentBestFit alignBestFit = alignment.Behavior as AlignmentBestFit;
            if (alignBestFit != null)
            {
                alignBestFit.TypedSettings.VaryScale = ScaleFree;
            }

            // The measured-targets prescribed child is fetched, or added if absent, and receives
            // every copied measurement.
            Toy prescribed = alignment.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.MeasuredTargets);

            foreach (MetrologyBuildingToy toy in Cycle.GetMeasuredToys())
            {
                // Measured toys that are not targets are skipped.
                var target = toy.GetToy() as TargetToy;
                if (target != null)
                {
                    // Only the latest observation of each target is used, and only when it is an
                    // XYZ observation; a null observation list skips the target.
                    var originalObservations = target.GetObservations()?.Last() as ObservationXyz;
                    if (originalObservations != null)
                    {
                        // Built from the original observation rather than reusing that instance,
                        // then recorded against the new instrument.
                        var newObservation = new ObservationXyz(originalObservations);
                        //Complete Observed Building will be changed
                        Building.AddMeasurement(prescribed, target.Name, newObservation, newInstrument);
                    }
                }
            }
        }
    }
}

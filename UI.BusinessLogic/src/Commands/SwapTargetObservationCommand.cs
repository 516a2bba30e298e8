using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Command to troll-replace an observation
    /// </summary>
    public class SwapTargetObservationCommand : CommandBase
    {
        public override string Description { get; set; } = Strings.Replace_Measurement;

        /// <summary>
        /// The target measurement which was rebaked
        /// </summary>
        public TargetToy Target { get; set; }

        /// <summary>
        /// The measurement that was on the target.
        /// </summary>
        public Observation OldObservation { get; set; }

        /// <summary>
        /// The new measurement that is on the target and which arbitrary data should be copied TO
        /// </summary>
        public Observation NewObservation { get; set; }

        public SwapTargetObservationCommand(IFacade facade) : base(facade)
        {
        }

        /// <summary>
        /// The swap has already happened when this is built; the command only records it so it can
        /// be undone and redone.
        /// </summary>
        public override async Task Do()
        {
            // Do nothing. We're created post-execute.
        }

        public override async Task Undo()
        {
            // Each method does nothing when Target is null.
            Target?.ReplaceObservation(NewObservation, OldObservation);
            Target?.OnThingChanged();
            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            Target?.ReplaceObservation(OldObservation, NewObservation);
            Target?.OnThingChanged();
            RequestDirtSweep();
        }
    }
}

/*
 * Forwards execution to an injected command and is offered only while the alignment view model's
 * behavior reports an over-constrained last situation.
 */
using System.Threading.Tasks;
using static GARSALIA.Data.Metrology.AlignmentFeaturePoints;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Launches the Advancded RPS Alignment setup UI.
    /// </summary>
    public class EnableAdvancedRpsAlignmentUserAction : UserAction
    {
        /// <summary>
        /// Its behavior is read on every availability check, so its current state decides whether
        /// the action is enabled.
        /// </summary>
        private readonly RpsAlignmentViewModel _rpsAlignmentVm;
        /// <summary>
        /// Does the actual work; this action only awaits it.
        /// </summary>
        private readonly ICommandBase _enableAdvanced;

        public EnableAdvancedRpsAlignmentUserAction(RpsAlignmentViewModel rpsAlignmentVm, ICommandBase enableAdvanced)
        {
            _rpsAlignmentVm = rpsAlignmentVm;
            _enableAdvanced = enableAdvanced;
        }

        protected override async Task OnExecute()
        {
            // Callers awaiting execution wait until the wrapped command's task completes.
            await _enableAdvanced.Do();
        }

        protected override bool OnCanExecute()
        {
            // Available only once the last constraint situation reached is the third.
            return _rpsAlignmentVm.Behavior.LastConstraintSituation == ConstraintSituation.OverConstrained;
        }

        public override string MenuTitle => Strings.Enable_Advanced_RPS_Alignment;
    }
}

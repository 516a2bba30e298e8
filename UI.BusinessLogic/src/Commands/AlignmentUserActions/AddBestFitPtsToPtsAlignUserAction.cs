/*
 * Defines a menu command that builds a best-fit points-to-points alignment. The base constructor
 * gets a factory for a new AlignmentBestFit, and this class adds two input-selection steps and
 * supplies the bucket to use as the measurement target.
 */
using System.Collections.Generic;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.AlignmentUserActions
{
    public class AddBestFitPtsToPtsAlignUserAction : AlignmentUserActionBase
    {
        public AddBestFitPtsToPtsAlignUserAction() : base(() => new AlignmentBestFit())
        {

        }

        protected override void GetAlignmentInputs(AlignmentHolder holder, ref List<IPromptStep> steps)
        {
            // The two steps differ only in the boolean flag. Each reads holder.Alignment through a
            // lambda, so it sees the alignment held when the step runs.
            steps.Add(new SelectBestFitInputsStep(() => holder.Alignment, true));
            steps.Add(new SelectBestFitInputsStep(() => holder.Alignment, false));
        }

        /// <summary>
        /// Yields null while the holder has no alignment. Otherwise it yields the actual input
        /// bucket fetched with false.
        /// </summary>
        protected override System.Func<AlignmentHolder, InputBucket> SetOptionalMeasurementTarget =>
            (holder) => holder.Alignment?.GetActualInputBucket(false);

        protected override bool SetMeasurementTargetIfNotInvalid => true;

        public override string MenuTitle => Strings.Add_Best_Fit_to_Points_Alignment;
        public override string IconResource => "BestFitPointsToPointsIcon";
        public override string Tooltip => Strings.Add_Best_Fit_Tooltip;
    }
}

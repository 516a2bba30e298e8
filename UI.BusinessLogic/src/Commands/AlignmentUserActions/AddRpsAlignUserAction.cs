/*
 * Supplies the RPS variant of the shared alignment wizard, built on an AlignmentFeaturePoints
 * behavior. It adds steps that frame the CAD content and collect RPS inputs into the alignment's
 * actual input bucket.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.AlignmentUserActions
{
    public class AddRpsAlignUserAction : AlignmentUserActionBase
    {
        public AddRpsAlignUserAction() : base(()=> new AlignmentFeaturePoints())
        {
        }

        /// <summary>
        /// Appends two steps: fit the view to every CAD toy under the building root, then add RPS
        /// inputs to the actual input bucket, which is read through the delegate when the step
        /// runs.
        /// </summary>
        public static void GetInputPrompts(Func<Alignment> alignment, ref List<IPromptStep> steps)
        {
            steps.Add(new FitViewToToysStep(() => alignment().GetBuilding().Root.GetSpecificDescendentToys<CADToy>().Cast<Toy>().ToList()));

            steps.Add(new AddRPSAlignmentInputsStep(() => alignment().GetActualInputBucket()));
        }

        protected override void GetAlignmentInputs(AlignmentHolder holder, ref List<IPromptStep> steps)
        {
            GetInputPrompts(()=> holder.Alignment, ref steps);
        }

        /// <summary>
        /// Yields null if the alignment has not been created yet.
        /// </summary>
        protected override Func<AlignmentHolder, InputBucket> SetOptionalMeasurementTarget => (AlignmentHolder alignmentHolder) => alignmentHolder.Alignment?.GetActualInputBucket();

        public override string MenuTitle => Strings.Add_RPS_Alignment;

        public override string IconResource => "RpsAlignmentIcon";

        public override string Tooltip => Strings.AddRpsAlignmentTooltip;
    }
}

/*
 * Supplies the quick-alignment variant of the shared alignment wizard. The base class creates the
 * alignment and wraps these steps; this class contributes only the input steps and the bucket used
 * for the measurement target.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.AlignmentUserActions
{
    public class AddQuickAlignUserAction : AlignmentUserActionBase
    {
        public AddQuickAlignUserAction() : base(() => new AlignmentQuickAlign())
        {
        }

        /// <summary>
        /// Appends three steps to the caller's list: fit the view to every CAD toy under the
        /// building root, select the quick-alignment inputs, then add a point group. The alignment
        /// is read through the delegate when each step runs.
        /// </summary>
        public static void GetInputPromptSteps(Func<Alignment> alignment, ref List<IPromptStep> steps)
        {
            steps.Add(new FitViewToToysStep(() => alignment().GetBuilding().Root.GetSpecificDescendentToys<CADToy>().Cast<Toy>().ToList()));

            steps.Add(new SelectQuickAlignmentInputStep(alignment));

            steps.Add(new AddPointGroupStep(alignment));
        }

        protected override void GetAlignmentInputs(AlignmentHolder holder, ref List<IPromptStep> steps)
        {
            GetInputPromptSteps(() => holder.Alignment, ref steps);
        }

        /// <summary>
        /// If no alignment has been created yet, the null-conditional yields null rather than a
        /// bucket.
        /// </summary>
        protected override Func<AlignmentHolder, InputBucket> SetOptionalMeasurementTarget => (AlignmentHolder alignmentHolder) => alignmentHolder.Alignment?.GetActualInputBucket();

        public override string MenuTitle => Strings.Add_Quick_Alignment;

        public override string IconResource => "QuickAlignmentIcon";

        public override string Tooltip => Strings.AddQuickAlignTooltip;
    }
}

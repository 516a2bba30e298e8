/*
 * Supplies the relationship variant of the shared alignment wizard. Its inputs and its measurement
 * target both come from the alignment's prescribed child identified by
 * def.PrescChildTypeIds.Relationships, used as an InputBucket.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.AlignmentUserActions
{
    public class AddRelationshipAlignmentUserAction : AlignmentUserActionBase
    {
        public AddRelationshipAlignmentUserAction() : base(() => new AlignmentRelationship())
        {
        }

        /// <summary>
        /// Appends a single step that edits the relationships child bucket, looking it up through
        /// the delegate each time the step needs it.
        /// </summary>
        public static void GetRelationshipAddInputs(Func<Alignment> alignment, ref List<IPromptStep> steps)
        {
            steps.Add(new AddRelationshipAlignmentInputStep(() => (InputBucket)alignment().GetPrescribedChildsToy(def.PrescChildTypeIds.Relationships)));
        }

        protected override void GetAlignmentInputs(AlignmentHolder holder, ref List<IPromptStep> steps)
        {
            GetRelationshipAddInputs(() => holder.Alignment, ref steps);
        }

        /// <summary>
        /// With no alignment yet, the null-conditional gives null, and casting that null to
        /// InputBucket keeps it null.
        /// </summary>
        protected override Func<AlignmentHolder, InputBucket> SetOptionalMeasurementTarget => (AlignmentHolder alignmentHolder) => (InputBucket)alignmentHolder.Alignment?.GetPrescribedChildsToy(def.PrescChildTypeIds.Relationships);

        public override string MenuTitle => Strings.Add_Relationship_Alignment;

        public override string IconResource => "RelationshipAlignmentIcon";

        public override string Tooltip => Strings.AddRelationshipAlignmentTooltip;
    }
}

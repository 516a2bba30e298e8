/*
 * Defines a menu command that builds a cloud-to-CAD-or-mesh alignment. The prompt selects a CAD or
 * mesh, selects a cloud, creates a cloud bundle step, and then fits the view.
 */
using System.Collections.Generic;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Commands.AlignmentUserActions
{
    public class AddCloudToCADAlignmentUserAction : AlignmentUserActionBase
    {
        public AddCloudToCADAlignmentUserAction() : base(() => new AlignmentCloudToCADOrMesh())
        {

        }

        protected override void GetAlignmentInputs(AlignmentHolder holder, ref List<IPromptStep> steps)
        {
            steps.Add(new SelectCadOrMeshForCloudToCadAlignmentStep(() => holder.Alignment, true));
            steps.Add(new SelectCloudForCloudToCadAlignmentStep(() => holder.Alignment, true));
            // Each lambda reads holder.Alignment when its step runs, not when the list is built.
            steps.Add(new CreateCloudBundleIfNoneSelectedStep(() => holder.Alignment));
            // This step comes after the selection steps, so the nominal bucket's child toys and
            // drill containers are read after the selections have run.
            steps.Add(new FitViewToToysStep(() => holder.Alignment.GetNominalInputBucket().GetChildToysAndDrillContainers()));
        }
        public override string MenuTitle => Strings.Add_Cloud_to_CAD_Alignment;
        public override string IconResource => "BestFitCloudToCadIcon";
        public override string Tooltip => Strings.AddCloudToCadTooltip;
    }
}

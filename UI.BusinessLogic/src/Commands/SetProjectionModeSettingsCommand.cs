/*
 * Changes the projection mode and projection plane held in a projection settings object. The
 * change reaches the projection plane selector only when the selector is showing that same
 * settings object. The old mode and plane are captured at construction, and Do skips the work and
 * reports a false result when nothing would change. Any bake command for the new plane runs nested
 * after the change. Undo restores either the captured plane or, when mappings are supplied, the
 * plane resynchronized by the first mapping, then undoes the bake and requests a sweep.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{

    public class SetProjectionModeSettingsCommand : CommandBase
    {
        private readonly IProjectionSettings _projectionSettings;
        private readonly ProjectionMode _newMode;
        private readonly ProjectionMode _oldMode;

        private readonly PlaneToy _newToy;
        private readonly PlaneToy _oldToy;

        public List<IMapProjectionPlane> ProjectionPlaneMappings { get; set; }

        public override string Description { get; set; } = Strings.Set_Projection_Mode;

        private BakeBehaviorCommand _bakeBehaviorCommand;

        public SetProjectionModeSettingsCommand(IFacade facade, ProjectionMode mode, PlaneToy toy, IProjectionSettings projectionSettings)
            : base(facade)
        {
            var modeToSet = mode;
            // Connected-plane mode needs a plane, so with no plane the mode falls back to Vector.
            if (mode == ProjectionMode.ConnectedPlane && toy == null)
            {
                modeToSet = ProjectionMode.Vector;
            }

            _projectionSettings = projectionSettings;
            _newMode = modeToSet;
            _oldMode = projectionSettings.SelectedProjectionMode;
            _newToy = toy;
            _oldToy = projectionSettings.ProjectionPlane;
        }

        private void SetProjectionPlane(ProjectionMode mode, PlaneToy toy)
        {
            var manager = Facade.ProjectionPlaneSelector.DataContext;
            if (manager == null)
            {
                // Without a data context on the selector the change cannot be applied, and the
                // command fails.
                throw new CommandFailureException("");
            }

            // Alignment-plane mode stores no plane, whatever plane was passed in.
            toy = mode == ProjectionMode.AlignmentPlane ? null : toy;
            _projectionSettings.ProjectionPlane = toy;
            _projectionSettings.SelectedProjectionMode = mode;

            // A settings object that the selector is not currently showing is updated without
            // touching the selector.
            if (manager.ProjectionSettings == _projectionSettings)
            {
                manager.SetProjectionSettings(mode, toy);
                Facade.ProjectionPlaneSelector.ProcessorRefresh();
            }
        }

        public override async Task Do()
        {
            if (_projectionSettings.ProjectionPlane == _newToy &&
                _projectionSettings.SelectedProjectionMode == _newMode)
            {
                LastResult = false;
                return;
            }

            SetProjectionPlane(_newMode, _newToy);

            _bakeBehaviorCommand = CommandHelper.GetBakeBehaviorCommandForAutoFeatureBehavior(_newToy, Facade);
            if (_bakeBehaviorCommand != null)
            {
                await DoNestedCommand(_bakeBehaviorCommand);
            }

            RequestDirtSweep();
        }


        public override async Task Undo()
        {
            PlaneToy origToy = null;
            // Only the first mapping is used; its resynchronized plane replaces the plane captured
            // at construction.
            if (ProjectionPlaneMappings != null && ProjectionPlaneMappings.Any())
            {
                origToy = await ProjectionPlaneMappings.First().SyncProjectionPlane(Facade);
                SetProjectionPlane(_oldMode, origToy);
            }
            else
            {
                SetProjectionPlane(_oldMode, _oldToy);
            }

            if (_bakeBehaviorCommand != null)
            {
                await _bakeBehaviorCommand.Undo();
            }

            RequestDirtSweep();
        }
    }
}

/*
 * Detaches planes being deleted from projection settings. Do takes the plane toys of the cubbies
 * to delete. It then checks the measurement manager's settings and each connected instrument's
 * settings. Wherever the projection plane is one of those planes, it runs a nested
 * SetProjectionModeSettingsCommand and keeps it. Undo undoes the kept commands in the order they
 * ran.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class DeletingPlaneFromProjectionSettings : CommandBase
    {
        private List<SetProjectionModeSettingsCommand> _setProjectionModeSettings = new List<SetProjectionModeSettingsCommand>();

        public override string Description { get; set; } = Strings.Clear_Plane_from_Projection_Settings;

        public DeletingPlaneFromProjectionSettings(IFacade facade, List<Cubby> cubbiesToBeDeleted) : base(facade)
        {
            CubbiesToBeDeleted = cubbiesToBeDeleted;
        }

        public List<Cubby> CubbiesToBeDeleted { get; set; }
        public override async Task Do()
        {
            if (CubbiesToBeDeleted == null || !CubbiesToBeDeleted.Any())
            {
                return;
            }
            // Clearing first limits Undo to the commands of the latest Do.
            _setProjectionModeSettings.Clear();
            // Only cubbies that are the first holder of their toy are used, so a plane held by
            // several cubbies is taken only through its first holder; toys that are not planes are
            // dropped.
            var planesToBeDeleted = CubbiesToBeDeleted.Where(c => c.AmIFirstHolderOfToy()).Select(c => c.GetToy()).OfType<PlaneToy>().ToList();
            await ClearPlaneFromProjectionSettingIfNeeded(Facade.MeasurementManager, planesToBeDeleted);
            var instruments = Facade.InstManager.ConnectedInstruments;
            foreach (var inst in instruments)
            {
                await ClearPlaneFromProjectionSettingIfNeeded(inst.MeasurementController, planesToBeDeleted);
            }
        }

        public override async Task Undo()
        {
            foreach (var setProjSetting in _setProjectionModeSettings)
            {
                await setProjSetting.Undo();
            }
        }

        private async Task ClearPlaneFromProjectionSettingIfNeeded(IHaveProjectionSettings entityWithProjectionSettings,
            ICollection<PlaneToy> planes)
        {
            var projectionSettings = entityWithProjectionSettings.ProjectionSettings;
            if (planes.Contains(projectionSettings.ProjectionPlane))
            {
                // Example: a setting in Plane mode falls back to Auto because its plane goes away;
                // a setting in any other mode keeps that mode.
                var newProjectionMode = projectionSettings.SelectedProjectionMode == ProjectionMode.Plane
                    ? ProjectionMode.Auto
                    : projectionSettings.SelectedProjectionMode;
                var setProjSetting = new SetProjectionModeSettingsCommand(Facade, newProjectionMode, null,
                        entityWithProjectionSettings.ProjectionSettings);
                _setProjectionModeSettings.Add(setProjSetting);
                await DoNestedCommand(setProjSetting);
                // One sweep is requested for each changed setting.
                RequestDirtSweep();
            }
        }
    }
}

/*
 * Switches the guidance flag on a set of constructions as an undoable command. Do drops
 * constructions whose flag already equals the target and flips the rest; because only mismatched
 * flags remain, one flip sets them all to the target. Undo and Redo flip that same list again.
 * Each flip refreshes the construction's view model, and the primary HUD model is redrawn when it
 * is measuring one of them.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetGuidanceEnabledCommand : UI.BusinessLogic.Base.CommandBase
    {
        /// <summary>
        /// Replaced in Do by the filtered list, which Undo and Redo then toggle.
        /// </summary>
        private List<Construction> _constructions;
        private readonly bool _newValue;

        public SetGuidanceEnabledCommand(IFacade facade, IEnumerable<Construction> constructions, bool newValue) :
            base(facade)
        {
            _constructions = constructions.ToList();
            _newValue = newValue;
        }

        public override async Task Do()
        {
            var constructionsToChange = new List<Construction>();
            foreach (var construction in _constructions)
            {
                // Direct casts: a wrapped view model or settings object of another type throws
                // InvalidCastException.
                var constructionViewModel = (GeometryConstructionToyViewModel)Facade.WaitForToyToBeWrapped(construction);
                var constructionSettings = (PointBehaviorSettingsViewModel)constructionViewModel.ConstructionBehaviorViewModel.Settings;
                if (constructionSettings.GuidanceEnabled != _newValue)
                {
                    constructionsToChange.Add(construction);
                }
            }

            // Example: with target true, A off and B on, only A is kept, so Undo turns A back off
            // and never touches B.
            _constructions = constructionsToChange;
            ToggleSetting();
        }

        public override async Task Undo()
        {
            ToggleSetting();
        }

        public override async Task Redo()
        {
            ToggleSetting();
        }

        private void ToggleSetting()
        {
            foreach(var construction in _constructions)
            {
                var constructionViewModel = (GeometryConstructionToyViewModel)Facade.WaitForToyToBeWrapped(construction);
                var constructionSettings = (PointBehaviorSettingsViewModel)constructionViewModel.ConstructionBehaviorViewModel.Settings;
                // Toggling instead of assigning lets one method serve Do, Undo and Redo.
                constructionSettings.GuidanceEnabled = !constructionSettings.GuidanceEnabled;
                Facade.RequestRefresh(constructionViewModel);
            }

            var head = Facade.InstManager.PrimaryHudModel;
            // Contains treats the list as a sequence of IMeasurementTarget, so the HUD's target
            // can be compared without a cast.
            if (head != null && _constructions.Contains<IMeasurementTarget>(head.MeasurementController.MeasurementTarget))
            {
                Facade.RequestGraphicsUpdateForObjects(head.Yield());
            }
        }

        public override string Description { get => Strings.ToggleGuidance; set { } }
    }
}

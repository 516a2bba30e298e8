/*
 * Changes the guidance value on a set of constructions as an undoable command. One dictionary
 * holds, per construction, the value to apply next. The constructor fills it with the new value,
 * Do keeps only constructions that actually differ, and every apply swaps the stored value with
 * the current one. Do, Undo and Redo all call the same swap, each call reversing the last. The
 * primary HUD model is redrawn when its target is one of the changed constructions.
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
    public class SetGuidanceEnvelopeCommand : UI.BusinessLogic.Base.CommandBase
    {
        /// <summary>
        /// Per construction, the value the next ChangeValues call will write.
        /// </summary>
        private Dictionary<Construction, double> _changedValues = new Dictionary<Construction, double>();

        public SetGuidanceEnvelopeCommand(IFacade facade, IEnumerable<Construction> constructions, double newValue) :
            base(facade)
        {
            foreach(var construction in constructions)
            {
                // Add throws ArgumentException if the same construction is passed twice.
                _changedValues.Add(construction, newValue);
            }
        }

        public override async Task Do()
        {
            var changed = new Dictionary<Construction, double>();
            foreach(var construction in _changedValues.Keys)
            {
                var constructionViewModel = (GeometryConstructionToyViewModel)Facade.WaitForToyToBeWrapped(construction);
                var constructionSettings = (PointBehaviorSettingsViewModel)constructionViewModel.ConstructionBehaviorViewModel.Settings;
                var newGuidance = _changedValues[construction];
                // This keeps only the constructions whose value differs within
                // tolerance; equal ones are left out so undo cannot change them.
                if (!constructionSettings.GuidanceValue.IsEqualWithinTolerance(newGuidance))
                {
                    changed.Add(construction, newGuidance);
                }
            }
            
            _changedValues = changed;
            ChangeValues();
        }

        public override async Task Undo()
        {
            ChangeValues();
        }

        public override async Task Redo()
        {
            ChangeValues();
        }

        private void ChangeValues()
        {
            // The keys are copied with ToList because the loop writes back into the same
            // dictionary.
            foreach(var construction in _changedValues.Keys.ToList())
            {
                var constructionViewModel = (GeometryConstructionToyViewModel)Facade.WaitForToyToBeWrapped(construction);
                var constructionSettings = (PointBehaviorSettingsViewModel)constructionViewModel.ConstructionBehaviorViewModel.Settings;
                // Swap example: with a current value of 0.5 and 0.8 stored, this call writes 0.8
                // and stores 0.5; the next call (Undo) writes 0.5 back and stores 0.8 for Redo.
                var prevValue = _changedValues[construction];
                _changedValues[construction] = constructionSettings.GuidanceValue;
                constructionSettings.GuidanceValue = prevValue;
                Facade.RequestRefresh(constructionViewModel);
            }

            var head = Facade.InstManager.PrimaryHudModel;
            if (head != null)
            {
                // Only a target that is a Construction can match; any other target type skips the
                // redraw.
                var currentConstruction = head.MeasurementController.MeasurementTarget as Construction;
                if (currentConstruction != null && _changedValues.ContainsKey(currentConstruction))
                {
                    Facade.RequestGraphicsUpdateForObjects(head.Yield());
                }
            }
        }

        public override string Description { get => Strings.SetGuidanceEnvelope; set { } }
    }
}

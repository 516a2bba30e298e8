/*
 * Commands that change a construction's measurement limit value, or whether that limit is enabled,
 * with undo support. Each Do reads every construction's behavior settings view model and changes
 * only those whose value differs from the requested one. It then narrows the stored construction
 * list to the changed ones, so Undo and Redo touch just those. If nothing differed, the command
 * marks itself not undoable. Every change refreshes the settings view model and tells the
 * instrument manager that the limit changed for that construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public abstract class MeasurementLimitCommand : CommandBase
    {
        /// <summary>
        /// Starts as every construction passed in. Do replaces it with only the constructions it
        /// actually changed, and Undo and Redo walk that list.
        /// </summary>
        protected List<Construction> _constructions;
        /// <summary>
        /// Cleared by Do when no construction needed a change, which makes Undoable return false.
        /// </summary>
        protected bool _canUndo = true;

        protected MeasurementLimitCommand(IFacade facade, IEnumerable<Construction> constructions) : base(facade)
        {
            _constructions = constructions.ToList();
        }
    }

    public class SetMeasurementLimitCommand : MeasurementLimitCommand
    {
        private readonly int _newValue;
        /// <summary>
        /// Previous limits of the changed constructions, in the same order as _constructions after
        /// Do, so index i in Undo pairs each construction with its own old value.
        /// </summary>
        private readonly List<int> _originalValues = new List<int>();

        public override string Description { get; set; } = Strings.Set_Measurement_Limit;

        public SetMeasurementLimitCommand(IFacade facade, IEnumerable<Construction> constructions, int newValue) : base(facade, constructions)
        {
            _newValue = newValue;
        }

        #region Overrides of CommandBase
        /// <summary>
        /// Example: limits of 5, 10 and 5 with a new value of 10 leave the second construction
        /// alone. _constructions becomes the first and third, and _originalValues becomes 5 and 5.
        /// </summary>
        public override async Task Do()
        {
            var changedConstructions = new List<Construction>();
            foreach (var construction in _constructions)
            {
                var settingsVm = construction.GetConstructionBehaviorSettingsViewModel(Facade);
                if (settingsVm.MeasurementLimit != _newValue)
                {
                    changedConstructions.Add(construction);
                    _originalValues.Add(settingsVm.MeasurementLimit);
                    SetChangedConstruction(construction, settingsVm, _newValue);
                }
            }

            if (!changedConstructions.Any())
            {
                _canUndo = false;
            }
            else
            {
                _constructions = changedConstructions;
            }
        }

        public override async Task Undo()
        {
            for (var i = 0; i < _constructions.Count; i++)
            {
                SetChangedConstruction(_constructions[i], null, _originalValues[i]);
            }
        }

        public override async Task Redo()
        {
            foreach (var construction in _constructions)
            {
                SetChangedConstruction(construction, null, _newValue);
            }
        }

        /// <summary>
        /// Reuses the view model that Do already fetched. Undo and Redo pass null, so it is looked
        /// up again from the construction.
        /// </summary>
        private void SetChangedConstruction(Construction construction, IConstructionBehaviorSettingsViewModel settingsVm, int newValue)
        {
            if (settingsVm == null)
            {
                settingsVm = construction.GetConstructionBehaviorSettingsViewModel(Facade);
            }
            settingsVm.MeasurementLimit = newValue;
            Facade.RequestRefresh(settingsVm);
            Facade.InstManager.OnMeasurementLimitChanged(construction);
        }

        protected override bool Undoable => _canUndo;
        #endregion
    }

    public class SetMeasurementLimitEnabledCommand : MeasurementLimitCommand
    {
        private readonly bool _newValue;

        public SetMeasurementLimitEnabledCommand(IFacade facade, IEnumerable<Construction> constructions, bool newValue) : base(facade, constructions)
        {
            _newValue = newValue;
        }

        #region Overrides of CommandBase
        /// <summary>
        /// Flips the flag only on constructions whose flag differs from the requested value, so
        /// after Do every stored construction holds the new value.
        /// </summary>
        public override async Task Do()
        {
            var changedConstructions = new List<Construction>();
            foreach (var construction in _constructions)
            {
                var settingsVm = construction.GetConstructionBehaviorSettingsViewModel(Facade);
                if (settingsVm.IsMeasurementLimitEnabled != _newValue)
                {
                    changedConstructions.Add(construction);
                    ToggleChangedConstruction(construction, settingsVm);
                }
            }

            if (!changedConstructions.Any())
            {
                _canUndo = false;
            }
            else
            {
                _constructions = changedConstructions;
            }
        }

        public override async Task Undo()
        {
            foreach (var construction in _constructions)
            {
                ToggleChangedConstruction(construction, null);
            }
        }

        /// <summary>
        /// Redo can reuse Undo because both toggle every stored construction. After Undo each one
        /// holds the opposite of the new value, so toggling again restores the new value.
        /// </summary>
        public override async Task Redo()
        {
            await Undo();
        }

        /// <summary>
        /// Inverts the current flag instead of writing _newValue, which is why Undo and Redo can
        /// share one path.
        /// </summary>
        private void ToggleChangedConstruction(Construction construction, IConstructionBehaviorSettingsViewModel settingsVm)
        {
            if (settingsVm == null)
            {
                settingsVm = construction.GetConstructionBehaviorSettingsViewModel(Facade);
            }

            settingsVm.IsMeasurementLimitEnabled = !settingsVm.IsMeasurementLimitEnabled;
            Facade.RequestRefresh(settingsVm);
            Facade.InstManager.OnMeasurementLimitChanged(construction);
        }

        protected override bool Undoable => _canUndo;

        public override string Description
        {
            // Fills the format string with the Enable or Disable text, depending on the requested
            // value. The setter discards its input.
            get => string.Format(Strings.EnableOrDisableMeasurementLimitFormatString,
                _newValue ? Strings.Enable : Strings.Disable);
            set { }
        }
        #endregion
    }
}

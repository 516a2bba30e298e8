/*
 * Undoable command that sets the desired output mode of comparison toys, removing the holders of
 * their current output toys each time the mode flips. Do records only comparisons whose mode
 * actually changes, then SwapModes serves Do, Undo and Redo alike: it undoes any earlier deletion,
 * deletes the current output holders through a nested DeleteCommand, writes the new or original
 * mode and requests a dirt sweep.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;
using static GARSALIA.Data.Metrology.ComparisonSettings;

namespace UI.BusinessLogic.Commands
{
    public class SetComparisonDesiredOutputModeCommand : CommandBase
    {
        private List<ComparisonToy> _comparisons;
        private readonly OutputMode _newMode;
        private DeleteCommand _deleteCommand;

        public SetComparisonDesiredOutputModeCommand(IFacade facade,
            IEnumerable<ComparisonToy> comparisons, OutputMode newMode)
            : base(facade)
        {
            _comparisons = comparisons.ToList();
            _newMode = newMode;
        }

        private readonly Dictionary<ComparisonToy, OutputMode> _originalSettings = new Dictionary<ComparisonToy, OutputMode>();

        public async override System.Threading.Tasks.Task Do()
        {
            foreach (var comparison in _comparisons)
            {
                var currentMode = comparison.Settings.DesiredOutput;
                // Comparisons already in the new mode are left out, so they are neither deleted
                // nor touched by Undo.
                if (currentMode != _newMode)
                    _originalSettings.Add(comparison, currentMode);
            }
            // The list is dropped after Do; Undo and Redo work only from _originalSettings.
            _comparisons = null;
            await SwapModes(true);
        }

        public async override System.Threading.Tasks.Task Undo()
        {
            await SwapModes(false);
        }

        public async override System.Threading.Tasks.Task Redo()
        {
            await SwapModes(true);
        }


        private async System.Threading.Tasks.Task SwapModes(bool toNewMode)
        {
            await Facade.DemandDirtSweep();

            // Holders are collected after the sweep and before the earlier deletion is undone, so
            // the list holds output toys present at this point.
            var cubbiesToDelete = _originalSettings.Keys
                .Select(comparison => comparison.GetOutputToy()?.GetFirstHolderOfMe())
                .Where(cub => cub != null)
                .ToList();

            var didBringBackAToy = false;
            if (_deleteCommand != null)
            {
                // Undoing the last deletion brings back the holders removed by the previous swap.
                await _deleteCommand.Undo();
                didBringBackAToy = true;
                _deleteCommand = null;
            }

            if (cubbiesToDelete.Any())
            {
                _deleteCommand = new DeleteCommand(Facade, cubbiesToDelete, DeletionMode.DeleteAll);
                await DoNestedCommand(_deleteCommand);
            }
            foreach (var kvp in _originalSettings)
            {
                var comparison = kvp.Key;
                var originalMode = kvp.Value;
                var mode = toNewMode ? _newMode : originalMode;
                comparison.Settings.DesiredOutput = mode;
                // When a deletion was just undone, no comparison is marked changed; otherwise each
                // comparison whose mode is not UseName is.
                if(!didBringBackAToy)
                if(mode != OutputMode.UseName)
                        Building.OnThingChangedAutoCancel(comparison);
            }
            RequestDirtSweep();
        }

        public override string Description
        {
            get => string.Format(Strings.Set__0_, Strings.Comparison_Output);
            set { }
        }
    }
}

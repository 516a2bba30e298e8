/*
 * Turns several prompt toggle buttons into one toggle for a multi-selection panel. Switching it on
 * pools every child's data into the first child's Data and begins that child's workflow prompt.
 * When the workflow ends, the toggle switches off and the first child's own data is restored.
 * State changes reach every child through StateChanged, while the label, enabled state and checked
 * state are computed from the children. A MultiButtonValue built over the same children supplies
 * label, visibility and alignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.DisplayProperties
{
    public class MultiPromptToggleButtonValue : PromptToggleButtonValue, IMultiValue
    {
        /// <summary>
        /// Supplies the label, visibility check and alignment. Label is re-read from it on every
        /// ProcessorRefresh.
        /// </summary>
        private readonly MultiButtonValue _wrapper;
        private readonly IList<PromptToggleButtonValue> _values;

        #region Constructors

        public MultiPromptToggleButtonValue(IFacade facade, IEnumerable<PromptToggleButtonValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel)
            : base(() => facade.PromptingManager, () => valuesIn.FirstOrDefault()?.Label, () => valuesIn.First().ButtonLabel, DisplayPropertyTooltip.None,
                HorizontalAlignment.Left)
        {
            _values = valuesIn as IList<PromptToggleButtonValue> ?? valuesIn.ToList();
            _wrapper = new MultiButtonValue(facade, _values, data, panel);
            // Shows the common button label when all children agree, and the multiple-values
            // watermark otherwise.
            _buttonLabelFunc = () =>
            {
                var first = _values.First();
                return _values.Skip(1).All(v => v.ButtonLabel == first.ButtonLabel) ? first.ButtonLabel : DisplayProperty.MultipleWatermark;
            };

            Panel = panel;
            Label = _wrapper.Label;
            DataSource = () =>
            {
                // Checked only when every child is checked. Example: states true, true, false give
                // false, and all false also gives false.
                var res = _values.First().State;
                return _values.Skip(1).All(v => v.State == res) && res;
            };
            VisibilityCheck = _wrapper.VisibilityCheck;
            Alignment = _wrapper.Alignment;
            Workflow = _values.FirstOrDefault()?.Workflow;
            OnUserClicked = () => null;
        }

        #endregion

        public override bool State
        {
            get => _state;
            set
            {
                // The setter does nothing while a cancel is being awaited or when the value is
                // unchanged. This keeps a State set during CancelPrompt from firing StateChanged
                // or prompting again.
                if (_canceling ||
                    value == _state)
                {
                    return;
                }

                _state = value;
                StateChanged(_state);
                RaisePropertyChanged(nameof(State));
                // From this setter, only switching on starts prompt mode.
                if (_state)
                {
                    BeginPromptMode();
                }
            }
        }

        public override Action<bool> StateChanged
        {
            // Each read returns a delegate that forwards the value to every child's StateChanged.
            // Any assigned delegate is discarded.
            get => input => _values.ForEach(v => v.StateChanged?.Invoke(input));
            set
            {
                // do nothing
            }
        }

        public override bool IsEnabled
        {
            // Enabled only when every child is enabled and has a Data function.
            get => _values.All(v => v.IsEnabled && v.Data != null);
            set
            {
                // do nothing
            }
        }

        protected override async void BeginPromptMode()
        {
            var manager = _manager();
            var first = _values.First();
            var origData = first.Data;
            // The data of every child is evaluated now into one list, which is handed to the first
            // child, so anything reading that child's Data sees the whole selection. origData
            // keeps the first child's own function.
            var allData = _values.SelectMany(v => v.Data()).ToList();
            first.Data = () => allData;

            var workflow = Workflow?.Invoke();
            // The pooled data is undone at once when there is no workflow, during a refresh, or
            // when the toggle is off.
            if (workflow == null || InRefresh || !_state)
            {
                first.Data = origData;
            }

            // Bring us into prompt mode
            if (!InRefresh && _state)
            {
                if (workflow == null)
                {
                    // With no workflow, the toggle is switched back off, and the first item's data
                    // is already restored.
                    State = false;
                    return;
                }

                // When the workflow ends, the toggle switches off and the first child's original
                // Data is restored. This is registered before BeginPrompt is called.
                workflow.DoWhenEnded(() =>
                {
                    State = false;
                    first.Data = origData;
                });
                manager?.BeginPrompt(workflow);
            }
            else if (workflow != null && manager != null && !InRefresh && !_state && manager.ActivePrompt == workflow)
            {
                // Reached only when the toggle is off and this workflow is the active prompt.
                // _canceling stays true across the await, so State sets made meanwhile are
                // ignored.
                _canceling = true;
                await manager.CancelPrompt();
                _canceling = false;
            }
        }

        public override void ProcessorRefresh()
        {
            // After the base refresh, the label is re-read from the wrapper. Bindings for Label,
            // IsEnabled and IsVisible are then notified, since all three come from the children.
            base.ProcessorRefresh();
            Label = _wrapper.Label;
            RaisePropertyChanged(nameof(Label));
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(IsVisible));
        }

        public Func<IMultiPanel> Panel { get; }
    }
}

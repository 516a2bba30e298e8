/*
 * Merges several colour display values into one colour editor. The shown colour is built channel
 * by channel from the children's values. Drag start, drag completion, user edits and the
 * palette-open state are all forwarded to every child. Unlike the other merged values, the
 * commands here go into a plain MultiCommand with no panel refresh suppression.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.DisplayProperties
{
    public sealed class MultiColorValue : ColorValue, IMultiValue
    {
        /// <summary>
        /// Kept as a field because the IsPaletteOpen override, which runs after construction, needs
        /// it.
        /// </summary>
        private readonly IList<ColorValue> _values;

        public MultiColorValue(IFacade facade, IEnumerable<ColorValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel) : base(false, () => valuesIn.FirstOrDefault()?.Label)
        {
            Panel = panel;

            _values = valuesIn as IList<ColorValue> ?? valuesIn.ToList();

            var first = _values.First();

            Label = first.Label;
            Tooltip = first.Tooltip;
            // Alpha is offered only when every child offers it.
            ShowAlpha = _values.All(v => v.ShowAlpha);

            // A, R, G and B are each merged separately from the children's BuildingValue.
            DataSource = () => Color.FromArgb(_values.Define(v => v.BuildingValue.A, false), _values.Define(v => v.BuildingValue.R, false), _values.Define(v => v.BuildingValue.G, false),
                _values.Define(v => v.BuildingValue.B, false));

            DragStarted = () =>
            {
                foreach (var v in _values)
                {
                    v.DragStarted?.Invoke();
                }
            };

            DragCompleted = () =>
            {
                // Commands that are null are dropped. If none remain, the result is null.
                var cmds = new List<ICommandBase>(_values.Select(v => v.DragCompleted()).Where(c => c != null));

                if (!cmds.Any())
                {
                    return null;
                }

                return new MultiCommand(cmds[0].Facade,cmds) { Runner = cmds.First().Runner };
            };

            OnUserChanged = () =>
            {
                var cmds = new List<ICommandBase>();

                foreach (var v in _values)
                {
                    // Each child takes the combined DisplayValue before its own change handler
                    // runs.
                    v.DisplayValue = DisplayValue;

                    var c = v.OnUserChanged();

                    if (c != null)
                    {
                        cmds.Add(c);
                    }
                }

                if (!cmds.Any())
                {
                    return null;
                }

                return new MultiCommand(cmds[0].Facade, cmds) { Runner = cmds.First().Runner };
            };

            // This assignment goes through the override below. That is why _values must already be
            // set by this point.
            IsPaletteOpen = _values.Define(v => v.IsPaletteOpen, false);
        }

        public override bool IsPaletteOpen
        {
            get => _isPaletteOpen;
            set
            {
                // Setting the same value again returns early, with no change event and no
                // propagation to the children.
                if (value == _isPaletteOpen)
                {
                    return;
                }

                _isPaletteOpen = value;
                RaisePropertyChanged(nameof(IsPaletteOpen));

                // Each child receives the new state after the change event has been raised.
                _values.ForEach(v =>
                {
                    v.IsPaletteOpen = value;
                });
            }
        }

        public Func<IMultiPanel> Panel { get; }
    }
}

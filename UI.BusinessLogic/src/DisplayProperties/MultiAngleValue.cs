/*
 * Combines several AngleValue properties into one editable angle for editing a multiple selection.
 * Reading goes through a DataSource that queries every wrapped value and sets
 * RepresentsDifferentValues when any of them disagrees with the first. Writing goes through
 * OnUserChanged, which copies this property's value into each wrapped value, gathers their
 * commands and wraps them into a single MultiPropertyPanelCommand tied to the panel.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.DisplayProperties
{
    public class MultiAngleValue : AngleValue, IMultiValue
    {
        #region Fields

        private IList<AngleValue> _displayProps;

        #endregion

        #region Properties

        public Func<IMultiPanel> Panel { get; }

        #endregion

        #region Ctor & Dtor

        public MultiAngleValue(IFacade facade, IEnumerable<AngleValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel) : base(() => facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None)
        {
            Panel = panel;
            // A list input is used as is, and any other sequence is copied once, so the later
            // loops iterate a fixed list.
            _displayProps = (valuesIn as IList<AngleValue>) ?? valuesIn.ToList();

            OnUserChanged = () =>
            {
                RepresentsDifferentValues = false;
                var commands = new List<ICommandBase>();

                foreach (var display in _displayProps)
                {
                    display.DisplayValue.Value = DisplayValue.Value;
                    var command = display.OnUserChanged();
                    if (command != null)
                        commands.Add(command);
                }

                if (!commands.Any()) return null;

                // Refreshes are suppressed only when at least one wrapped value produced a
                // command, and the combined command takes the facade of the first of those
                // commands.
                Panel().SuppressMultiEditRefreshes();

                return new MultiPropertyPanelCommand(commands[0].Facade, commands, Panel());
            };

            var firstValue = _displayProps.FirstOrDefault();

            // With no wrapped values the constructor stops here, leaving ValidChange, DataSource,
            // Tooltip and the enabled and visibility checks unset.
            if (firstValue == null) return;

            ValidChange = newValue => firstValue.ValidChange?.Invoke(newValue);
            EnabledCheck = _displayProps.IsEnabled();
            VisibilityCheck = _displayProps.IsVisible();

            Func<double?> content = () =>
            {
                var firstData = firstValue.DataSource?.Invoke();
                // A wrapped value whose data is not within tolerance of the first, or whose data
                // source is missing, marks the set as differing.
                RepresentsDifferentValues = _displayProps.Any(p => p?.DataSource?.Invoke().IsEqualWithinTolerance(firstData) != true);
                return _displayProps.Select(v => v.DataSource?.Invoke() is double d ? d : (double?)null).Define(v => v, true);
            };

            DataSource = content;

            Tooltip = firstValue.Tooltip;
            Label = firstValue.Label;
        }

        #endregion

        #region Properties

        public override bool IsReadOnly
        {
            // The property is read-only if any wrapped value is, and the empty setter ignores
            // assignments so this stays computed.
            get { return _displayProps.Any(v => v.IsReadOnly); }
            protected set { }
        }

        #endregion
    }
}

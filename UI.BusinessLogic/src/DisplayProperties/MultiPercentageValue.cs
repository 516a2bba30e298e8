/*
 * Combines several percentage properties into one value for a multi-selection panel. OnUserChanged
 * copies the edited BuildingValue into every child, collects their commands and wraps them in one
 * MultiPropertyPanelCommand. DataSource merges the children's numbers and recomputes whether they
 * differ. Label, tooltip, read-only state and limits are taken from the children once, at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.DisplayProperties
{
    public class MultiPercentageValue : PercentageValue, IMultiValue
    {
        #region Properties

        public Func<IMultiPanel> Panel { get; }

        #endregion

        #region Constructor

        public MultiPercentageValue(IFacade facade, IEnumerable<PercentageValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel)
            : base(() => facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None, true, true)
        {
            Panel = panel;
            var values = valuesIn as IList<PercentageValue> ?? valuesIn.ToList();
            // BuildingValue is written into each child's DisplayValue before that child's
            // OnUserChanged runs, so every child command carries the same number. The difference
            // flag is cleared first.
            OnUserChanged = () =>
            {
                RepresentsDifferentValues = false;
                var list = new List<ICommandBase>();
                foreach (var v in values)
                {
                    v.DisplayValue.Value = BuildingValue;
                    var command = v.OnUserChanged();
                    if (command != null)
                    {
                        list.Add(command);
                    }
                }

                if (!list.Any())
                {
                    return null;
                }

                Panel().SuppressMultiEditRefreshes();
                return new MultiPropertyPanelCommand(list[0].Facade, list, panel(), null);
            };
            var first = values.FirstOrDefault();
            // Validation defers to the first child only. With no children it yields null.
            ValidChange = newValue => first?.ValidChange?.Invoke(newValue);
            Func<double?> getSource = () =>
            {
                // Every read re-compares each child against the first child's number and reassigns
                // the enabled and visibility checks, so they follow the current children.
                var firstValue = first?.DataSource?.Invoke();
                RepresentsDifferentValues = values.Any(p => !(p?.DataSource?.Invoke()).IsEqualWithinTolerance(firstValue, 1e-14));
                EnabledCheck = MultiHelperMethods.IsEnabled(values);
                VisibilityCheck = MultiHelperMethods.IsVisible(values);

                return values.Select(v =>
                {
                    var val = v.DataSource?.Invoke();
                    return val == null ? (double?)null : val;
                }).Define(v => v, true);
            };
            DataSource = getSource;
            // At least one child is required here, since First throws on an empty list. Read-only
            // applies if any child is read-only, and the progress bar and limits are combined
            // through Define.
            var value = values.First();
            Tooltip = value.Tooltip;
            Label = value.Label;
            IsReadOnly = values.Any(v => v.IsReadOnly);
            ShowProgressBar = values.Define(v => v.ShowProgressBar, false);
            MinValue = values.Define(v => v.MinValue, false);
            MaxValue = values.Define(v => v.MaxValue, false);
        }

        #endregion
    }
}

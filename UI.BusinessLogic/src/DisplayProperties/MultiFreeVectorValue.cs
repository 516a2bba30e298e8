/*
 * Merges several free-vector display properties into one editable property. OnUserChanged copies
 * this property's value into each member and wraps the members' commands in one
 * MultiPropertyPanelCommand; it is installed before the empty-input check, so it exists even with
 * no members. DataSource, installed only when there is a first member, recomputes the difference
 * flag and the enabled and visible checks on every read.
 */
namespace UI.BusinessLogic.DisplayProperties
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using GARSALIA.Core;

    using UI.BusinessLogic.Commands;
    using UI.Interfaces;
    using UI.Interfaces.Commands.Base;
    using UI.Interfaces.Data;
    using UI.Interfaces.Managers;

    /// <summary>
    /// Class MultiFreeVectorValue.
    /// Implements the <see cref="FreeVectorValue" />
    /// </summary>
    /// <seealso cref="FreeVectorValue" />
    public class MultiFreeVectorValue : FreeVectorValue, IMultiValue
    {
        public Func<IMultiPanel> Panel { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiFreeVectorValue"/> class.
        /// </summary>
        /// <param name="facade">The facade.</param>
        /// <param name="valuesIn">The value in.</param>
        /// <param name="data">The data.</param>
        /// <param name="panel">The panel.</param>
        public MultiFreeVectorValue(IFacade facade, IEnumerable<FreeVectorValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel)
            : base(() => facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None, false)
        {
            this.Panel = panel;
            // A caller's list is reused; any other sequence is materialized once.
            IList<FreeVectorValue> values = valuesIn as IList<FreeVectorValue> ?? valuesIn.ToList();

            Func<ICommandBase> changed = () =>
            {
                RepresentsDifferentValues = false;
                var commands = new List<ICommandBase>();
                foreach (FreeVectorValue p in values)
                {
                    // Each member receives this property's value before building its own command.
                    p.DisplayValue.Value = DisplayValue.Value;
                    ICommandBase temp = p.OnUserChanged();
                    if (temp != null)
                        commands.Add(temp);
                }

                if (!commands.Any()) return null;

                this.Panel().SuppressMultiEditRefreshes();
                return new MultiPropertyPanelCommand(commands[0].Facade, commands, panel());
            };

            OnUserChanged = changed;

            FreeVectorValue first = values.FirstOrDefault();
            // With no members, changing still works but collects no commands and returns null.
            if (first == null) return;

            // Validation is delegated to the first member only; when it has no validator, the
            // result is null.
            ValidChange = (newValue) => { return first.ValidChange?.Invoke(newValue); };

            Func<NFreeVector> enter = () =>
            {
                if (values.Any(v => v.DataSource() == null))
                {
                    if (values.Any(v => v.DataSource() != null))
                    { RepresentsDifferentValues = true; }
                }

                NFreeVector firstValue = first.DataSource?.Invoke();
                // A member with no vector makes the inner expression null, so `?? true` counts it
                // as different. For members A and B that are equal within tolerance the flag is
                // false, and adding a member with no vector makes it true.
                RepresentsDifferentValues = values.Any(p => !p?.DataSource()?.IsEqualWithinTolerance(firstValue) ?? true);

                // Reassigned on every read, so the checks track the current members.
                EnabledCheck = values.IsEnabled();
                VisibilityCheck = values.IsVisible();

                // Falls back to an empty NFreeVector when the combined result is null.
                NFreeVector define = values.Select(v => v.DataSource?.Invoke() ?? null).Define(v => v) ?? new NFreeVector();

                return define;
            };

            DataSource = enter;

            // First cannot fail here because empty input returned earlier.
            FreeVectorValue firstDisplayProperty = values.First();
            Tooltip = firstDisplayProperty.Tooltip;
            Label = firstDisplayProperty.Label;
            IsReadOnly = values.Any(v => v.IsReadOnly);
        }
    }
}

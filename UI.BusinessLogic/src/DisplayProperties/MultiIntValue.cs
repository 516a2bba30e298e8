/*
 * Merges several integer display properties into one editable property. OnUserChanged pushes
 * BuildingValue into each member and wraps their commands in one MultiPropertyPanelCommand. The
 * minimum, maximum and validation come from the members, and CommandWhenChanged is combined only
 * when every member supplies one. DataSource recomputes the difference flag and the enabled and
 * visible checks on every read.
 */
namespace UI.BusinessLogic.DisplayProperties
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using UI.BusinessLogic.Commands;
    using UI.Interfaces;
    using UI.Interfaces.Commands.Base;
    using UI.Interfaces.Data;
    using UI.Interfaces.Managers;

    public class MultiIntValue : IntValue, IMultiValue
    {
        public Func<IMultiPanel> Panel { get; }

        public MultiIntValue(IFacade facade, IEnumerable<IntValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel)
            : base(() => facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None, false)
        {
            this.Panel = panel;
            IList<IntValue> values = valuesIn as IList<IntValue> ?? valuesIn.ToList();

            Func<ICommandBase> changed = () =>
            {
                RepresentsDifferentValues = false;
                var commands = new List<ICommandBase>();
                foreach (IntValue p in values)
                {
                    // Each member receives the value being built before it creates its own
                    // command.
                    p.DisplayValue = BuildingValue;
                    ICommandBase temp = p.OnUserChanged();
                    if (temp != null)
                        commands.Add(temp);
                }

                if (!commands.Any()) return null;

                this.Panel().SuppressMultiEditRefreshes();
                return new MultiPropertyPanelCommand(commands[0].Facade, commands, panel());
            };

            OnUserChanged = changed;

            // Limits are combined from all members through Define.
            this.MinValue = values.Define(v => v.MinValue);
            this.MaxValue = values.Define(v => v.MaxValue);

            IntValue first = values.FirstOrDefault();

            var commandsWhenChanged = values.Select(v => v.CommandWhenChanged).ToList();
            // Installed only when every member has a callback; an empty member list also passes,
            // because All is true for no elements.
            if (commandsWhenChanged.All(c => c != null))
            {
                this.CommandWhenChanged = (val) =>
                                          {
                                              this.Panel().SuppressMultiEditRefreshes();

                                              // Null commands are dropped, but unlike
                                              // OnUserChanged a command is returned even when none
                                              // remain.
                                              var commands = commandsWhenChanged.Select(c => c(val)).Where(c => c != null).ToList();

                                              return new MultiPropertyPanelCommand(facade, commands, panel());
                                          };
            }

            ValidChange = (int newValue) =>
            {
                Func<int, string> d = first?.ValidChange;

                // With no first member or no validator, null is returned and the value is
                // accepted.
                if (d == null) return null;

                return d(newValue);
            };

            Func<int?> enter = () =>
            {
                int? firstValue = first?.DataSource?.Invoke();
                // Values are compared exactly as nullable ints. Members 3, 3 and null set the
                // flag, because null differs from 3, while 3 and 3 clear it.
                RepresentsDifferentValues = values.Any(p => p?.DataSource?.Invoke() != firstValue);

                EnabledCheck = values.IsEnabled();
                VisibilityCheck = values.IsVisible();

                return values.Select(v =>
                                     {
                                         int? value = v.DataSource?.Invoke();
                                         if (value != null) return value;
                                         else return null;
                                     }).Define(v => (int?)v, true);
            };

            DataSource = enter;

            // Requires at least one member: with none, First throws InvalidOperationException,
            // since this constructor has no early return.
            IntValue firstDisplayProperty = values.First();
            Tooltip = firstDisplayProperty.Tooltip;
            Label = firstDisplayProperty.Label;
            IsReadOnly = values.Any(v => v.IsReadOnly);
        }
    }
}

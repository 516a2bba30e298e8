/*
 * Merges several boolean display values into one editable value for a multi-selection panel.
 * Reading DataSource queries every child and also recomputes the disagreement flag and the enabled
 * and visible checks. A user change is copied into each child, and the children's commands are
 * merged into one panel command.
 */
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
    public class MultiBoolValue : BoolValue, IMultiValue
    {
        public MultiBoolValue(IFacade facade, IEnumerable<BoolValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel) : base(() => valuesIn.FirstOrDefault()?.Label)
        {
            // An input that is already a list is used as is; anything else is materialised once,
            // so the delegates never re-enumerate it. First() throws on empty input.
            var values = valuesIn as IList<BoolValue> ?? valuesIn.ToList();
            var first = values.First();

            Label = first.Label;
            Panel = panel;

            DataSource = () =>
            {
                var firstValue = values.First().DataSource?.Invoke();

                // Example: children returning true, true, false give firstValue true; the third
                // differs, so RepresentsDifferentValues becomes true.
                RepresentsDifferentValues = values.Any(p => p == null ? firstValue != null : (p.DataSource?.Invoke() != firstValue));

                EnabledCheck = MultiHelperMethods.IsEnabled(values);

                VisibilityCheck = MultiHelperMethods.IsVisible(values);

                return values.Select(v => v.DataSource != null ? v.DataSource() : default(bool?)).Define(v => v, false);
            };

            OnUserChanged = () =>
            {
                var cmds = new List<ICommandBase>();

                foreach (var value in values)
                {
                    // InRefresh is held true while the combined DisplayValue is copied in and the
                    // child's own change handler runs.
                    value.InRefresh = true;
                    value.DisplayValue = DisplayValue;

                    var v = value.OnUserChanged?.Invoke();

                    if (v != null)
                    {
                        cmds.Add(v);
                    }

                    value.InRefresh = false;
                }

                if (!cmds.Any())
                {
                    return null;
                }

                // Refreshes are suppressed only when a command exists; the merged command takes
                // the first child command's Runner.
                Panel().SuppressMultiEditRefreshes();

                return new MultiPropertyPanelCommand(facade, cmds, Panel(),null) { Runner = cmds.First().Runner };
            };

            if (first == null)
            {
                return;
            }

            var commandsWhenChanged = values.Select(v => v.CommandWhenChanged).ToList();

            // If any child lacks CommandWhenChanged, the inherited one is left as it is.
            if (commandsWhenChanged.All(c => c != null))
            {
                CommandWhenChanged = val =>
                {
                    var cmds = commandsWhenChanged.Select(c => c(val)).Where(c => c != null).ToList();

                    if (!cmds.Any())
                    {
                        return null;
                    }

                    Panel().SuppressMultiEditRefreshes();

                    return new MultiPropertyPanelCommand(facade, cmds, panel(),null) { Runner = cmds.First().Runner };
                };
            }
        }

        public Func<IMultiPanel> Panel { get;  }
    }
}

/*
 * Merges several button display values into one button for a multi-selection panel. Label, button
 * text, alignment and the enabled and visible checks come from the children. At construction, the
 * code picks one of two click strategies. If every child supplies data, the first button's handler
 * runs once over the pooled data. Otherwise each button's handler runs in turn. Either way, the
 * resulting commands are wrapped in one panel command.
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
    public class MultiButtonValue : ButtonValue, IMultiValue
    {
        public MultiButtonValue(IFacade facade, IEnumerable<ButtonValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel)  : base(() => valuesIn.FirstOrDefault()?.Label, () => valuesIn.First().ButtonLabel, DisplayPropertyTooltip.None, HorizontalAlignment.Left)
        {
            Panel = panel;

            var values = valuesIn as IList<ButtonValue> ?? valuesIn.ToList();

            // A label is shown only when every child has a non-blank label; otherwise Label is
            // null.
            var isAlltab = values.All(v => !string.IsNullOrWhiteSpace(v.Label));
            var first = values.First();

            Label = isAlltab ? first.Label : null;
            // When the children's button texts cannot be merged into one value, the
            // multiple-values watermark is shown instead.
            _buttonLabelFunc = () => values.Define(v => v.ButtonLabel, false) ?? DisplayProperty.MultipleWatermark;

            Alignment = values.First().Alignment;

            EnabledCheck = MultiHelperMethods.IsEnabled(values);

            VisibilityCheck = MultiHelperMethods.IsVisible(values);

            var datas = values.Select(v => v.Data).ToList();

            // Example: two buttons whose data yield [a, b] and [c] give [a, b, c]. If any button
            // has no Data, the result is null.
            Data = () => datas.All(v => v != null) ? datas.SelectMany(v => v?.Invoke()).Where(v => v != null) : null;

            // Data() is evaluated once here, so the strategy is fixed at construction.
            if (Data() != null)
            {
                OnUserClicked = () =>
                {
                    var cmds = new List<ICommandBase>();

                    var dataProvider = first.Data;

                    // The first button's provider is swapped for the pooled one just for this
                    // call. The finally block restores it even if the handler throws.
                    first.Data = Data;

                    try
                    {
                        // ReSharper disable once PossibleNullReferenceException
                        var v = first.OnUserClicked();

                        if (v != null)
                        {
                            cmds.Add(v);
                        }
                    }
                    finally
                    {
                        first.Data = dataProvider;
                    }

                    if (!cmds.Any())
                    {
                        return null;
                    }

                    Panel().SuppressMultiEditRefreshes();

                    // The facade passed to the command comes from the first child command. No
                    // Runner is set here.
                    return new MultiPropertyPanelCommand(cmds[0].Facade, cmds, Panel(), null);
                };
            }
            else
            {
                OnUserClicked = () =>
                {
                    var cmds = new List<ICommandBase>();

                    foreach (var value in values)
                    {
                        var v = value.OnUserClicked();

                        if (v != null)
                        {
                            cmds.Add(v);
                        }
                    }

                    if (!cmds.Any())
                    {
                        return null;
                    }

                    Panel().SuppressMultiEditRefreshes();

                    return new MultiPropertyPanelCommand(cmds[0].Facade, cmds, Panel(), null);
                };
            }
        }

        public Func<IMultiPanel> Panel { get; }
    }
}

/*
 * Presents one selection list for a property shared by several data objects. The children are
 * re-read by reflection on every access to Values. The item list, item namer and item template
 * come from the first child. The current item is shown only when all children agree on it. A user
 * change writes the chosen item into each data object's property and merges the resulting
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARSALIA.Logging;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Managers;


namespace UI.BusinessLogic.DisplayProperties
{
    public class MultiCollectionValue : CollectionValue<object>, IMultiValue
    {
        public IEnumerable<object> Data { get; }

        public PropertyInfo Property { get; }

        public Func<IMultiPanel> Panel { get; }

        /// <summary>
        /// Each read re-runs the reflective lookup, so the children always reflect the current
        /// state of Data.
        /// </summary>
        public IEnumerable<IMultiSelectableValues> Values => this.GetValues<IMultiSelectableValues>(Data, Property);

        public MultiCollectionValue(PropertyInfo prop, IEnumerable<object> data, Func<IMultiPanel> panel)
        {
            Property = prop;

            Data = data;

            Panel = panel;

            // With no children, the constructor stops here and the value keeps its base defaults.
            if (!Values.Any())
            {
                return;
            }

            var first = Values.First();

            Label = first.Label;

            _backingFunctionForListDataSource = () =>
            {
                return first.NonGenericDataSource.ToList();
            };

            ListItemNamer = first.GetName;

            // The item template is the resource found under the key "CollectionValueWithNamer"; it
            // stays null when no resource finder is available.
            ListItemSourceTemplate = GarsaliaLightVmBase.Injector.GetInstance<IResourceFinder>()?.TryFindResource("CollectionValueWithNamer");

            _backingFunctionForCurrentItem = () =>
            {
                var current = Values.First().SelectedItem;
                var res = current;

                foreach (var v in Values)
                {
                    // Any value whose selection differs from the first value's current item makes
                    // the shown selection null.
                    if (!Values.First().AreEqual(v.SelectedItem, current))
                    {
                        // Example: selections X, X, Y compared with the first child's AreEqual
                        // give null, so nothing is shown as selected.
                        res = null;
                    }
                }

                return res;
            };

            // A null child counts as disabled, so a single null child disables the whole value.
            EnabledCheck = () => Values.All(v => v != null ? v.IsEnabled : false);

            OnUserChanged = () =>
            {
                // After the user picks an item, every child is given that item, so the mixed-value
                // flag is cleared up front.
                RepresentsDifferentValues = false;

                var cmds = new List<ICommandBase>();

                foreach (var v in data)
                {
                    var mscv = prop.GetValue(v) as IMultiSelectableValues;

                    mscv.SelectedItem = SelectedItem;

                    var s = mscv.OnUserChanged?.Invoke();

                    if (s != null)
                    {
                        cmds.Add(s);
                    }
                }

                if (!cmds.Any())
                {
                    return null;
                }

                Panel().SuppressMultiEditRefreshes();

                return new MultiPropertyPanelCommand(cmds[0].Facade, cmds, Panel(), null);
            };

            // OnRefresh is called last, after all the backing delegates above have been assigned.
            OnRefresh();
        }
    }
}

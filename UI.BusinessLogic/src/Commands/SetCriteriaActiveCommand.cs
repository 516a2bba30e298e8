/*
 * Toggles whether criteria types are active on criteria view models, as an undoable command. Each
 * entry pairs a criteria source with a criteria type, and the constructor gives every entry the
 * same target flag. Do writes the flags through SetValue and keeps the values it replaced. Undo
 * passes those kept values back through the same method. The static factory decides whether the
 * change covers the whole panel selection or a single detail.
 */
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using UI.Localization;
using Strings = UI.Localization.Strings;
using static UI.Interfaces.Commands.Base.CommandExtensionMethods;

namespace UI.BusinessLogic.Commands
{
    public class SetCriteriaActiveCommand : CommandBase
    {
        /// <summary>
        /// Target entries, each carrying the one flag passed to the constructor.
        /// </summary>
        private readonly List<(ITolerancedCriteriaSet source, Criteria.Type type, bool active)> _items;
        /// <summary>
        /// Filled by Do. It holds only the entries that were found, each with its old flag, so Undo
        /// touches no other entries.
        /// </summary>
        private List<(ITolerancedCriteriaSet source, Criteria.Type type, bool active)> _previousValues;

        public SetCriteriaActiveCommand(IFacade facade, List<(ITolerancedCriteriaSet source, Criteria.Type tag)> items, bool active) : base(facade)
        {
            _items = items.Select(i => (i.source, i.tag, active)).ToList();
        }

        public SetCriteriaActiveCommand(IFacade facade, ITolerancedCriteriaSet critSource, Criteria.Type tag, bool active) :
            this(facade, new List<(ITolerancedCriteriaSet source, Criteria.Type tag)> { (critSource, tag) }, active)
        {
        }
        /// <summary>
        /// An entry is skipped and left out of the result when its source yields no ICriteria view
        /// model, or when its type is not already a key in ActiveCriteriaSettings. Keys are never
        /// added.
        /// </summary>
        private List<(ITolerancedCriteriaSet source, Criteria.Type tag, bool active)> SetValue(List<(ITolerancedCriteriaSet source, Criteria.Type type, bool active)> items)
        {
            var foundValues = new List<(ITolerancedCriteriaSet source, Criteria.Type type, bool active)>();
            foreach (var item in items)
            {
                var viewModel = Facade.ViewModelForToy(item.source as Toy) as UI.Interfaces.ICriteria;

                if (viewModel != null && viewModel.ActiveCriteriaSettings.ContainsKey(item.type))
                {
                    // The old flag is read before the write so that the returned list can restore
                    // it.
                    foundValues.Add((item.source, item.type, viewModel.ActiveCriteriaSettings[item.type]));
                    viewModel.ActiveCriteriaSettings[item.type] = item.active;
                    Building.OnToyCosmeticChange(item.source as Toy);
                }
            }
            return foundValues;
        }

        public override async Task Do()
        {
            _previousValues = SetValue(_items);
        }

        public override async Task Undo()
        {
            SetValue(_previousValues);
        }

        public override string Description { get => Strings.Toggle_Criteria_Reporting; set { } }

        public static SetCriteriaActiveCommand GetSetActiveCommand(IFacade facade, ICriteriaDetail critDetail, bool val)
        {
            var containSelection = facade.CriteriaPanelViewModel.GetSelectedItems.Contains(critDetail);
            // If the clicked detail is part of the selection, the change spreads to the criteria
            // of every selected item. Otherwise only the clicked detail's criteria change.
            var items = containSelection ? facade.CriteriaPanelViewModel.GetSelectedItems.SelectMany(s => s.GetCriteriaInfo).ToList() : critDetail.GetCriteriaInfo;
            return new SetCriteriaActiveCommand(facade, items, val);
        }

    }
}

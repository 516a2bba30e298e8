/*
 * Sets nominal values on criteria sets from a list of payloads, as an undoable command. Do stores
 * each payload's prior nominal in the payload itself before writing the new value. Undo writes
 * those stored values back. Both request one refresh per payload. The factory builds the payloads
 * either from the panel selection or from a single detail.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;
using static UI.Interfaces.Commands.Base.CommandExtensionMethods;

namespace UI.BusinessLogic.Commands
{
    public class SetCriteriaNominalCommand : CommandBase
    {
        private readonly List<SetCriteriaNominalPayload> _payload;

        public SetCriteriaNominalCommand(IFacade facade, List<SetCriteriaNominalPayload> payload) :
             base(facade)
        {
            _payload = payload;
        }

        /// <summary>
        /// The command counts as undoable only when every payload has a set. If any set is missing,
        /// Do and Undo both return without changing anything.
        /// </summary>
        protected override bool Undoable => _payload.All(p => p.Set != null);

        public override async Task Do()
        {
            if (_payload.Any(p => p.Set == null))
            {
                return;
            }

            foreach (var item in _payload)
            {
                // Previous becomes null when the set has no entry of this type yet, and Undo then
                // writes null back. Otherwise it takes the criteria's current nominal.
                item.Previous = item.Set.Find(item.Type) == null ? (double?)null : item.Criteria.Nominal;
                item.Set.SetItem(item.Type, item.NewValue);
                Facade.RequestRefresh(item.ToRefresh);
            }
        }

        public override async Task Undo()
        {
            if (_payload.Any(p => p.Set == null))
            {
                return;
            }

            foreach (var item in _payload)
            {
                item.Set.SetItem(item.Type, item.Previous);
                Facade.RequestRefresh(item.ToRefresh);
            }
        }

        public override string Description { get => Strings.Set_Criteria_Nominal; set { } }

        public static SetCriteriaNominalCommand GetOverrideNominalCommand(IFacade facade, ICriteriaDetail critDetail, bool newState)
        {
            bool containSelection = facade.CriteriaPanelViewModel.GetSelectedItems.Contains(critDetail);
            // When the clicked detail is in the selection, payloads are gathered from every
            // selected item. Otherwise they come only from the clicked detail.
            var items = containSelection ?
                facade.CriteriaPanelViewModel.GetSelectedItems.SelectMany(si => si.GetCriteriaNominalPayloads(newState))
                    .ToList() : critDetail.GetCriteriaNominalPayloads(newState);
            return new SetCriteriaNominalCommand(facade, items);
        }
    }
}

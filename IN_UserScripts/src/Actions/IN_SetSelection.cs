/*
 * Replaces the current selection with tree nodes for the given data items, tagging the change as
 * commanded.
 */
using System.Collections.Generic;
using GARSALIA.Data.Framework;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Prompting;
using UI.Settings;
using IN_UserScripts.Data.Base;
using IN_UserScripts.Data;
using System.Linq;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
	/// <summary>Sets selected items</summary>
	[ExposeToScripting(Description = "Sets selected items")]
	public class IN_SetSelection: Base.ScriptableCommand
	{
		public override bool Run()
		{
			// Each item maps to the view model of its toy's first holder, and items that yield no
			// view model are dropped before selecting.
			var data = ItemsToSelect.Select(i => i.Object.GetToy().GetFirstHolderOfMe().GetViewModel(Facade)).Where(t => t != null).ToList<IDataTreeNode>();
			Facade.SelectionManager.SetSelection(data, SelectionSource.Commanded);
			return true;
		}

		[Input("Items to Select")]
		public List<IN_Data> ItemsToSelect {get; set; }
	}
}

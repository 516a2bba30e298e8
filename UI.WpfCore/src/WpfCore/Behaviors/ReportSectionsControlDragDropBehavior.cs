using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.Interfaces.Data;

namespace UI.WpfCore.Behaviors
{
	/// <summary>
	/// An attached behavior for supporting drag and drop features of the report component tree
	/// </summary>
	public class ReportSectionsControlDragDropBehavior : RadTreeListViewDragDropBehaviorBase
	{
		#region Overrides

		/// <summary>
		/// Control Drag over functionality
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">Event args</param>
		protected override void OnDragOver(object sender, DragEventArgs e)
		{
			DropIndicationDetails details = GetDataFromTreeDrop(e);

			// Only drags that started in this same tree are allowed. Items from other controls can
			// never be dropped on the section tree.
			if (details == null || !details.CurrentDraggedCubbies.Any() || !ReferenceEquals(details.DragSource, AssociatedObject))
			{
				PreventDrop(e);
				return;
			}

			SetDropLineVisibility(e);
		}

		/// <summary>
		/// Control Drop functionality
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">Event args</param>
		protected override void OnDrop(object sender, DragEventArgs e)
		{
			DropIndicationDetails details = GetDataFromTreeDrop(e);

			// The same-source check is repeated here, so a drop from another tree is ignored even
			// if the drop reaches this method.
			if (details == null || !ReferenceEquals(details.DragSource, AssociatedObject))
			{
				return;
			}

			List<Cubby> draggedCubbies = details.CurrentDraggedCubbies.Select(cvm => cvm.Cubby).ToList();
			int insertIndex = GetIndexForDrop(e);

			// The move targets the parent of the first dragged cubby. Indexing [0] relies on
			// OnDragOver having refused empty drags.
			var moveCommand = new MoveCommand(
				((ReportSectionsBindable)AssociatedObject.DataContext).Facade, 
				draggedCubbies, 
				draggedCubbies[0].Parent.GetToy(), 
				false, 
				insertIndex);

			moveCommand.Run();
		}

		#endregion
	}
}

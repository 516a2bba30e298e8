using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.BusinessLogic.Facade;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.WpfCore.Controls;
using UI.WpfCore.CoreLogic;

namespace UI.WpfCore.Behaviors
{
	/// <summary>
	/// An attached behavior for supporting movement and copying of cubbys within a ReportInputsControl
	/// </summary>
	public class ReportInputsControlDragDropBehavior : RadTreeListViewDragDropBehaviorBase
	{
		#region Overrides

		/// <summary>
		/// Control Drag over functionality
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">Event args</param>
		protected override void OnDragOver(object sender, DragEventArgs e)
		{
			// A null result or an empty selection refuses the drop, so OnDrop can assume at least
			// one dragged cubby.
			DropIndicationDetails details = GetDataFromTreeDrop(e);

			if (details == null || !details.CurrentDraggedCubbies.Any())
			{
				PreventDrop(e);
				return;
			}

			// A drag that started in this same tree is a plain reorder, so the drop line is shown
			// without checking reportability.
			if (ReferenceEquals(details.DragSource, AssociatedObject))
			{
				// Simply Moving an existing component cubby
				SetDropLineVisibility(e);
				return;
			}

			// Support for dragging items from elsewhere on to the report inputs control
			IFacade facade = ((SectionInputsBindable)AssociatedObject.DataContext).Facade;
			// Items dragged in from other controls are accepted only if at least one of them gives
			// a reportable toy. Otherwise the drop is refused.
			if (!AddReportItemCommand.GetReportableToys(details.CurrentDraggedCubbies.Select(cub => cub.GetToy()), facade).Any())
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

			if (details == null)
			{
				return;
			}

			var draggedCubbies = details.CurrentDraggedCubbies.Select(cvm => cvm.Cubby).ToList();
			int insertIndex = GetIndexForDrop(e);
			IFacade facade = ((SectionInputsBindable)AssociatedObject.DataContext).Facade;
			// Same-tree drops move the cubbies under the parent of the first dragged cubby, so all
			// dragged cubbies are treated as siblings of it.
			if (ReferenceEquals(details.DragSource, AssociatedObject))
			{
				// Standard moving a node
				var moveCommand = new MoveCommand(
					facade,
					draggedCubbies,
					draggedCubbies[0].Parent.GetToy(),
					false,
					insertIndex);
				moveCommand.Run();
			}
			else
			{
				// Adding reportable items dragged in from elsewhere to the report section.
				var stuffCanBeDraggedHere = AddReportItemCommand.GetReportableToys(
					draggedCubbies.Select(c => c.GetToy()),
					facade);
				// The target section comes from the enclosing ReportInputsControl. If none is
				// found, or nothing is reportable, the drop does nothing.
				var sectionVm = VisualHelpers.FindInterfacedAncestor<IEditableName>(AssociatedObject) as ReportInputsControl;
				var section = sectionVm?.DataContext as SectionInputsBindable;
				if (section != null && stuffCanBeDraggedHere.Any())
				{
					var addReportItemCommand = new AddReportItemCommand(
						facade,
						(ReportSectionToy)section.CubbyVm.GetToy(),
						stuffCanBeDraggedHere,
						insertIndex);
					addReportItemCommand.Run();
				}
			}
		}

		#endregion
	}
}

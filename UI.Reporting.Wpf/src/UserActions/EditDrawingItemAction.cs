/*
 * Menu action that puts the single selected drawing item into edit mode; it is enabled only when
 * exactly one item is selected and that item allows editing.
 */
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Reporting.Wpf.ViewModels;

namespace UI.Reporting.Wpf.UserActions
{
    public class EditDrawingItemAction : UserAction, IMenuUserAction
    {
        private DrawingWindowViewModel DrawingWindowViewModel { get; set; }

        public EditDrawingItemAction(IFacade facade, DrawingWindowViewModel drawingWindowViewModel) : base(facade)
        {
            DrawingWindowViewModel = drawingWindowViewModel;
        }

        protected override async System.Threading.Tasks.Task OnExecute()
        {
            // First() relies on OnCanExecute having ensured that exactly one item is selected.
            DrawingWindowViewModel.EnableEditMode(DrawingWindowViewModel.SelectionManager.SelectedItems.First(), false);
        }

        protected override bool OnCanExecute()
        {
            return DrawingWindowViewModel.SelectionManager.SelectedItems.Count == 1 && DrawingWindowViewModel.SelectionManager.SelectedItems.First().CanEdit;
        }

        public override string MenuTitle => Strings.Edit;
        public override int Priority => 5;
    }
}

/*
 * Pane view model behind the data tree. It forwards selection, deselection and file drops to the
 * Facade's managers and commands, and it expands or collapses visible cubbies. It also computes a
 * drop-preview left margin from the current drop target's indent level.
 */
using GARSALIA.Data.Framework;
using Prism.Commands;
using System.Collections.Generic;
using System.Windows.Input;
using System.Composition;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.Navigation.ViewModels.Tree
{
    [Export]
    public class TreeViewModel : PaneViewModelBase, ITreeViewModel
    {
        public TreeViewModel(IFacade facade) : base(facade)
        {
        }

        public void DeselectAll()
        {
            // Facade?. makes this a no-op while no Facade is set.
            Facade?.SelectionManager.DeselectAll(UI.Interfaces.Prompting.SelectionSource.DeselectAll);
        }

        public async Task OnFilesDropped(IEnumerable<string> files)
        {
            var importCommand = new EmbedFilesCommand(Facade, files.ToList());

            await importCommand.Run();
        }

        public ICommand ExpandAll => new DelegateCommand
            (() => SetExpansionState(true)
            );

        public ICommand CollapseAll => new DelegateCommand
            (() => SetExpansionState(false)
            );

        private void SetExpansionState(bool isExpanded)
        {
            // We need to do this to an intermediate list to avoid 'Collection was modified' exceptions as this is evaluated.
            var cubbies = Facade.AllCubbyViewModels.ToList();
            // Only cubbies visible in the tree are expanded or collapsed; hidden ones keep their
            // current state.
            var cubbiesVisibleInTree = cubbies.Where(cubby => cubby.IsVisible);

            foreach (var cv in cubbiesVisibleInTree)
                cv.IsExpanded = isExpanded;
        }

        public void SelectionChanged(List<IDataTreeNode> addedNodes, List<IDataTreeNode> removedNodes, UI.Interfaces.Prompting.SelectionSource selectionSource, bool controlKeyDown)
        {
            // While prompting is active and Ctrl is held, removed nodes are cleared, so a
            // Ctrl-click only adds to the selection and never removes items from it.
            if (controlKeyDown && Facade.PromptingManager.PromptingActive)
                removedNodes.Clear();

            Facade.SelectionManager.SelectionChanged(addedNodes, removedNodes, selectionSource);
        }

        public async Task ExpandItemIntoView(IDataTreeNode objects)
        {
            // Does nothing when the attached view is not an ITreeView.
            if (View is ITreeView treeView)
            {
                await treeView.ExpandItemIntoView(objects);
            }
        }
		
		private int _currentDropTargetIndentLevel;

		public int CurrentDropTargetIndentLevel
		{
			get => _currentDropTargetIndentLevel;
			set
			{
				if (value == _currentDropTargetIndentLevel)
					return;
				_currentDropTargetIndentLevel = value;
				// Notifies LeftMarginForPreviewDrop, since that is the value derived from the
				// level.
				RaisePropertyChanged(nameof(LeftMarginForPreviewDrop));
			}
		}

		public double HierarchicalIndent => 20;
		/// <summary>
		/// One indent per level plus one: level 0 gives 20, and level 2 gives 20 * 3 = 60.
		/// </summary>
		public double LeftMarginForPreviewDrop => HierarchicalIndent * (CurrentDropTargetIndentLevel + 1);
    }
}

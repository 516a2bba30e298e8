/*
 * Play-list pane view model adding nothing to its base beyond the facade constructor.
 */
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.Navigation.ViewModels.Tree
{
	public class PlayListViewModel : PaneViewModelBase, IPlayListViewModel
	{
		public PlayListViewModel(IFacade facade) : base(facade, false, false, false) { }
	}
}

using System.Composition;
using System.Linq;
using System.Windows.Controls;
using UI.BusinessLogic.ViewModels.Criteria;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.Navigation.Wpf.Views.Tree
{
    /// <summary>
    /// The criteria pane (CriteriaPanelViewModel): the criteria of the items picked, one row each,
    /// with their nominals, actuals and tolerances; the rows picked here are its selection, which
    /// edit and delete act on.
    /// </summary>
    [Export]
    public partial class CriteriaPanelView : UserControl, IView
    {
        public CriteriaPanelView()
        {
            InitializeComponent();
        }

        private void Rows_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as CriteriaPanelViewModel)?.CriteriaSelectionManager.SelectionChanged(
                e.AddedItems.OfType<ISelectionItem>().ToList(), e.RemovedItems.OfType<ISelectionItem>().ToList(), false);
        }
    }
}

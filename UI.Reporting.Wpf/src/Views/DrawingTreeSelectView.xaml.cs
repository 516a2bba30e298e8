using System.Collections.Generic;
using System.Composition;
using System.Windows;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Data;
using UI.WpfCore.WindowSupport;

namespace UI.Reporting.Wpf.Views
{
    /// <summary>
    /// The tree pick of a DrawingTreeSelectBaseViewModel (DrawingFrameSelectViewModel,
    /// DrawingAddObjectsViewModel: their MatchingViewOverride): the items ticked in its copy of the
    /// tree go to ProcessSelectedItemsAndClose, in the order ticked (a single pick takes the first).
    /// </summary>
    [Export]
    public partial class DrawingTreeSelectView : GarsaliaWindow
    {
        private readonly List<ICubbyViewModel> _ticked = new List<ICubbyViewModel>();

        public DrawingTreeSelectView() : base(null)
        {
            InitializeComponent();
        }

        private void Item_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is ICubbyViewModel item && !_ticked.Contains(item))
                _ticked.Add(item);
        }

        private void Item_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is ICubbyViewModel item)
                _ticked.Remove(item);
        }

        private async void Ok(object sender, RoutedEventArgs e)
        {
            if (DataContext is DrawingTreeSelectBaseViewModel viewModel)
                await viewModel.ProcessSelectedItemsAndClose(new List<ICubbyViewModel>(_ticked));
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

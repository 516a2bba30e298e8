using System.Threading.Tasks;
using System.Windows;
using UI.BusinessLogic.ViewModels.Base;
using UI.Graphics3D.ViewModels;
using UI.Interfaces.UI;
using UI.WpfCore.CoreLogic;

namespace UI.Graphics3D.Views
{
    /// <summary>
    /// Interaction logic for GraphicsControlsView.xaml
    /// </summary>
    public partial class GraphicsControlsView
    {
        public GraphicsControlsView()
        {
            InitializeComponent();
        }

        public double GetControlsWidth()
        {
            return ControlsDock.ActualWidth;
        }

        private async void NewCustomView_OnClick(object sender, RoutedEventArgs e)
        {
            var paneVm = (GraphicsPaneViewModel)DataContext;
            var window = this.FindAncestor<Window>();
            // The dialog is owned by the hosting window so it stays on top of it.
            var addCustomViewVm = new AddNewCustomViewViewModel(paneVm.Facade,
                                                                paneVm.GraphicsPane,
                                                                new WindowParameters(parent: (IGarsaliaWindow)window));
            // The dialog is awaited on the UI thread without blocking it. Saved
            // views are refreshed after the dialog closes, whatever the outcome.
            await addCustomViewVm.Show();
            paneVm.OnSavedViewsChanged();
        }

        private async void DeleteCustomView_OnClick(object sender, RoutedEventArgs e)
        {
            var paneVm = (GraphicsPaneViewModel)DataContext;
            var window = this.FindAncestor<Window>();
            var deleteCustomViewVm = new DeleteCustomViewViewModel(paneVm.Facade, new WindowParameters(parent: (IGarsaliaWindow)window));
            // As with adding a view, the saved-view list is refreshed after the delete dialog
            // completes, on the UI thread.
            await deleteCustomViewVm.Show();
            paneVm.OnSavedViewsChanged();
        }
    }
}

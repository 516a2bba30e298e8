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

        private void NewCustomView_OnClick(object sender, RoutedEventArgs e)
        {
            var paneVm = (GraphicsPaneViewModel)DataContext;
            var window = this.FindAncestor<Window>();
            // The dialog is owned by the hosting window so it stays on top of it.
            var addCustomViewVm = new AddNewCustomViewViewModel(paneVm.Facade,
                                                                paneVm.GraphicsPane,
                                                                new WindowParameters(parent: (IGarsaliaWindow)window));
            // The dialog is awaited off the UI thread, so the click handler returns at once. Saved
            // views are refreshed after the dialog closes, whatever the outcome.
            Task.Run(async () =>
                     {
                         await addCustomViewVm.Show();
                         paneVm.OnSavedViewsChanged();
                     });
        }

        private void DeleteCustomView_OnClick(object sender, RoutedEventArgs e)
        {
            var paneVm = (GraphicsPaneViewModel)DataContext;
            var window = this.FindAncestor<Window>();
            var deleteCustomViewVm = new DeleteCustomViewViewModel(paneVm.Facade, new WindowParameters(parent: (IGarsaliaWindow)window));
            // As with adding a view, the saved-view list is refreshed after the delete dialog
            // completes, on a background thread.
            Task.Run(async () =>
                     {
                         await deleteCustomViewVm.Show();
                         paneVm.OnSavedViewsChanged();
                     });
        }
    }
}

using System.Composition;
using System.Windows.Controls;
using UI.Interfaces.UI;

namespace UI.Navigation.Wpf.Views
{
    /// <summary>
    /// The buttons beside the ribbon, bound to the application settings of RibbonBarButtonsViewModel
    /// (region "RibbonButtons").
    /// </summary>
    [Export]
    public partial class RibbonBarButtonsView : UserControl, IView
    {
        public RibbonBarButtonsView()
        {
            InitializeComponent();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}

using System.Composition;
using System.Windows.Controls;
using UI.Interfaces.UI;

namespace UI.Navigation.Wpf.Views
{
    /// <summary>
    /// The ribbon: a tab a ribbon mode, each with its tab's view, over RibbonBarViewModel (region
    /// "RibbonBar"), which keeps the selected mode.
    /// </summary>
    [Export]
    public partial class RibbonBarView : UserControl, IView
    {
        public RibbonBarView()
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

using System.Composition;
using System.Windows.Controls;
using UI.Interfaces.UI;

namespace UI.Navigation.Wpf.Views
{
    /// <summary>
    /// The status bar over StatusBarViewModel (region "StatusBar"): the feature under the mouse, the
    /// working frame and the length unit.
    /// </summary>
    [Export]
    public partial class StatusBarView : UserControl, IView
    {
        public StatusBarView()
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

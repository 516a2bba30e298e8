using System.Composition;
using System.Windows.Controls;
using UI.Interfaces.UI;

namespace UI.Navigation.Wpf.Views.Tree
{
    /// <summary>
    /// The watch window pane (WatchWindowViewModel): the instrument's live position against the
    /// watched item, its coordinate system, and its tolerances.
    /// </summary>
    [Export]
    public partial class WatchWindowView : UserControl, IView
    {
        public WatchWindowView()
        {
            InitializeComponent();
        }
    }
}

using System.Composition;
using System.Windows.Controls;
using UI.Interfaces.UI;

namespace UI.Navigation.Wpf.Views
{
    /// <summary>
    /// The title bar's menu (file, edit, view, tools, help) over TitleBarViewModel, which shows it in
    /// its region ("Title").
    /// </summary>
    [Export]
    public partial class TitleBarView : UserControl, IView
    {
        public TitleBarView()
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

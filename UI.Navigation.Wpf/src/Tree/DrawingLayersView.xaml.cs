using System.Windows.Controls;

namespace UI.Navigation.Wpf.Views.Tree
{
    /// <summary>
    /// The layers pane of the drawing editor (UI.Reporting.Wpf's DrawingWindowView names it from this assembly);
    /// its DataContext is the editor's layers view model.
    /// </summary>
    public partial class DrawingLayersView : UserControl
    {
        public DrawingLayersView()
        {
            InitializeComponent();
        }
    }
}

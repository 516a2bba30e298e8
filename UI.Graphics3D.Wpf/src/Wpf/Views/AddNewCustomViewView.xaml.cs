/*
 * Code-behind for a window that puts keyboard focus in its name box as soon as it is built and
 * positions itself under the mouse cursor once it has loaded.
 */
using System.Composition;
using System.Windows;
using UI.WpfCore;
using UI.WpfCore.Controls;
using UI.WpfCore.WindowSupport;

namespace UI.Graphics3D.Wpf.Views
{
    /// <summary>
    /// Interaction logic for AddNewCustomViewView.xaml
    /// </summary>
    [Export(typeof(AddNewCustomViewView))]
    public partial class AddNewCustomViewView : GarsaliaWindow
    {
        public AddNewCustomViewView()
            : base(null)
        {
            InitializeComponent();
            NameTextBox.Focus();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.PositionWindowUnderCursor();
        }
    }
}

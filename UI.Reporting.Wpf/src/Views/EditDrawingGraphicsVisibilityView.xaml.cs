/*
 * Exported window whose constructor loads its XAML and then gives the tree view a keyboard command
 * provider that returns no commands for any key.
 */
using System.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using UI.BusinessLogic.ViewModels;
using UI.WpfCore.WindowSupport;

namespace UI.Reporting.Wpf.Views
{
    /// <summary>
    /// Interaction logic for EditDrawingGraphicsVisibilityView.xaml
    /// </summary>
    [Export]
    public partial class EditDrawingGraphicsVisibilityView:GarsaliaWindow
    {
        public EditDrawingGraphicsVisibilityView() : base()
        {
            InitializeComponent();
            TreeView.KeyboardCommandProvider = new EditDrawingGraphicsVisibilityKeyboardCommandProvider(TreeView);
        }


    }
}

/*
 * Code-behind for a dockable view holding three graphics panes from its XAML; disposing the view
 * disposes each of them in turn.
 */
using System;
using System.Composition;
using UI.Graphics3D.Views;
using UI.Interfaces.UI;
using UI.WpfCore.Views;


namespace UI.Graphics3D.Wpf.Views
{
    /// <summary>
    /// Interaction logic for CloudToCADGuidepointView.xaml
    /// </summary>
    [Export(typeof(CloudToCADGuidepointView))]
    public partial class CloudToCADGuidepointView : DockableViewBase, IView, IDisposable
    {
        public CloudToCADGuidepointView()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            GraphicsPane1.Dispose();
            GraphicsPane2.Dispose();
            GraphicsPanePreview.Dispose();
        }
    }
}

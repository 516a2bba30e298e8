/*
 * Code-behind for a dockable view with two graphics panes declared in its XAML; Dispose passes
 * disposal on to both panes so they are released together with the view.
 */
using System;
using System.Composition;
using UI.Graphics3D.ViewModels;
using UI.Graphics3D.Views;
using UI.Interfaces.UI;
using UI.WpfCore.Views;

namespace UI.Graphics3D.Wpf.Views
{
    /// <summary>
    /// Interaction logic for CloudToCloudView.xaml
    /// </summary>
    [Export(typeof(CloudToCloudView))]
    public partial class CloudToCloudView : DockableViewBase, IView, IDisposable
    {
        #region [  Constructors  ]
        public CloudToCloudView()
        {
            InitializeComponent();
        }
        #endregion
        #region IDisposable implementation
        public void Dispose()
        {
            GraphicsPane1.Dispose();
            GraphicsPane2.Dispose();
        }
        #endregion
    }
}

using System;
using System.Composition;
using System.Windows.Controls;
using UI.Interfaces.UI;

namespace UI.Graphics3D.Wpf.Views
{
    /// <summary>
    /// The view of a cross-section cut (CrossSectionViewModel): its own graphics pane with the
    /// cut's callouts over it.
    /// </summary>
    [Export(typeof(CrossSectionView))]
    public partial class CrossSectionView : UserControl, IView, IDisposable
    {
        public CrossSectionView()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            GraphicsPane.Dispose();
            CalloutView.Dispose();
        }
    }
}

/*
 * Code-behind for a shared color bar overlay that only loads its XAML when constructed.
 */
using System.Composition;

namespace UI.Graphics3D.Wpf.Views
{
    /// <summary>
    /// Interaction logic for ColorBarOverlayView.xaml
    /// </summary>
    [Export(typeof(ColorBarOverlayView))]
    [Shared]
    public partial class ColorBarOverlayView
    {
        public ColorBarOverlayView()
        {
            InitializeComponent();
        }
    }
}

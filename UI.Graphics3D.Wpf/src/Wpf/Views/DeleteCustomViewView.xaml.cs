using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Graphics3D.Wpf.Views
{
    /// <summary>
    /// The dialog of DeleteCustomViewViewModel: pick one saved camera view and delete it.
    /// </summary>
    [Export(typeof(DeleteCustomViewView))]
    public partial class DeleteCustomViewView : GarsaliaWindow
    {
        public DeleteCustomViewView()
            : base(null)
        {
            InitializeComponent();
        }
    }
}

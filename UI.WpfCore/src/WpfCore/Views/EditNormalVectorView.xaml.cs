using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The dialog of EditNormalVectorViewModel: the direction (i, j, k) of the selected items.
    /// </summary>
    [Export]
    public partial class EditNormalVectorView : GarsaliaWindow
    {
        public EditNormalVectorView() : base(null)
        {
            InitializeComponent();
        }
    }
}

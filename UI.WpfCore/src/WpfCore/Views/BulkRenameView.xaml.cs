using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The dialog of BulkRenameViewModel: the format the selected items are renamed by.
    /// </summary>
    [Export]
    public partial class BulkRenameView : GarsaliaWindow
    {
        public BulkRenameView() : base(null)
        {
            InitializeComponent();
        }
    }
}

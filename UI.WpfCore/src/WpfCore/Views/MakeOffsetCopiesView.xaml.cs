using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The dialog of MakeOffsetCopiesViewModel: how many copies of the picked item, how far apart, which way.
    /// </summary>
    [Export]
    public partial class MakeOffsetCopiesView : GarsaliaWindow
    {
        public MakeOffsetCopiesView() : base(null)
        {
            InitializeComponent();
        }
    }
}

using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The dialog of EditNameViewModel: one name, applied with the caller's label (e.g. a preset's name).
    /// </summary>
    [Export]
    public partial class EditNameView : GarsaliaWindow
    {
        public EditNameView() : base(null)
        {
            InitializeComponent();
        }
    }
}

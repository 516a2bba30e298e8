using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The dialog of EditToleranceDialogViewModel (its MatchingViewOverride): a tolerance's high and low values, or one symmetric value.
    /// </summary>
    [Export]
    public partial class EditToleranceDoubleView : GarsaliaWindow
    {
        public EditToleranceDoubleView() : base(null)
        {
            InitializeComponent();
        }
    }
}

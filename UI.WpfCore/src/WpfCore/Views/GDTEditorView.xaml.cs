using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The GD&amp;T check editor of GDTEditorViewModel and GDTAddViewModel (their MatchingViewOverride):
    /// the check's characteristic, tolerance, zone, material modifiers and datums.
    /// </summary>
    [Export]
    public partial class GDTEditorView : GarsaliaWindow
    {
        public GDTEditorView() : base(null)
        {
            InitializeComponent();
        }
    }
}

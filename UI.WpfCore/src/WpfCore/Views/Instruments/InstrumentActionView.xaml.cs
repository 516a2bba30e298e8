using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views.Instruments
{
    /// <summary>
    /// The dialog of an instrument action's parameters: InstrumentActionViewModel and
    /// ApplyUIWithOkButtonViewModel (its MatchingViewOverride), applied with its Apply label.
    /// </summary>
    [Export]
    public partial class InstrumentActionView : GarsaliaWindow
    {
        public InstrumentActionView() : base(null)
        {
            InitializeComponent();
        }
    }
}

using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views.Instruments
{
    /// <summary>
    /// The dialog of SwapInstrumentDialogViewModel: pick another connection for an instrument that
    /// failed to connect, and swap it in.
    /// </summary>
    [Export]
    public partial class SwapInstrumentDialogView : GarsaliaWindow
    {
        public SwapInstrumentDialogView() : base(null)
        {
            InitializeComponent();
        }
    }
}

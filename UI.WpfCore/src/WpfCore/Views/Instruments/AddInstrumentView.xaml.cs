using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views.Instruments
{
    /// <summary>
    /// The dialog of AddInstrumentViewModel: pick a manufacturer and instrument, configure its
    /// connection, and add it (and connect it).
    /// </summary>
    [Export]
    public partial class AddInstrumentView : GarsaliaWindow
    {
        public AddInstrumentView() : base(null)
        {
            InitializeComponent();
        }
    }
}

using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views.Instruments
{
    /// <summary>
    /// The dialog of InstrumentConnectionViewModel: the instrument's connection parameters, the
    /// addresses found on the network, simulation and level compensation.
    /// </summary>
    [Export]
    public partial class InstrumentConnectionView : GarsaliaWindow
    {
        public InstrumentConnectionView() : base(null)
        {
            InitializeComponent();
        }
    }
}

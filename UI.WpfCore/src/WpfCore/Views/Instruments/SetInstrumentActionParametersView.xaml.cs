using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views.Instruments
{
    /// <summary>
    /// The dialog of SetInstrumentActionParametersViewModel: an instrument action's parameters
    /// with its saved presets (pick, save, delete), applied to the instrument.
    /// </summary>
    [Export]
    public partial class SetInstrumentActionParametersView : GarsaliaWindow
    {
        public SetInstrumentActionParametersView() : base(null)
        {
            InitializeComponent();
        }
    }
}

using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views.Instruments
{
    /// <summary>
    /// The tooling manager (AddToolingViewModel): the instrument's tooling definitions, added,
    /// removed and edited, then saved to the instrument.
    /// </summary>
    [Export]
    public partial class AddToolingView : GarsaliaWindow
    {
        public AddToolingView() : base(null)
        {
            InitializeComponent();
        }
    }
}

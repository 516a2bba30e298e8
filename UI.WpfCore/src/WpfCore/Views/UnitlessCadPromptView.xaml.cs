using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The prompt of UnitlessCadPromptViewModel: a CAD file without units is imported in the units chosen here.
    /// </summary>
    [Export]
    public partial class UnitlessCadPromptView : GarsaliaWindow
    {
        public UnitlessCadPromptView() : base(null)
        {
            InitializeComponent();
        }
    }
}

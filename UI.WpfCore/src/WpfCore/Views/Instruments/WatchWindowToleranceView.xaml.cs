using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views.Instruments
{
    /// <summary>
    /// The dialog of WatchWindowToleranceViewModel: a watch window's low and high tolerances per
    /// component, set one by one or all at once.
    /// </summary>
    [Export]
    public partial class WatchWindowToleranceView : GarsaliaWindow
    {
        public WatchWindowToleranceView() : base(null)
        {
            InitializeComponent();
        }
    }
}

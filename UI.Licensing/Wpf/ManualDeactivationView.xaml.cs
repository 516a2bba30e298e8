using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Licensing.Views
{
    /// <summary>
    /// Deactivation by hand (ManualDeactivationViewModel): the portal and the deactivation code;
    /// Shut Down, like closing the window, closes the program.
    /// </summary>
    [Export]
    public partial class ManualDeactivationView : GarsaliaWindow
    {
        public ManualDeactivationView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

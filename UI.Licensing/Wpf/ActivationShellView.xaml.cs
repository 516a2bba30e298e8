using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Licensing.Views
{
    /// <summary>
    /// The activation wizard's window (ActivationShellViewModel): it shows the page the wizard is on.
    /// Closing it before the activation succeeded closes the program (the view-model's Closing).
    /// </summary>
    [Export]
    public partial class ActivationShellView : GarsaliaWindow
    {
        public ActivationShellView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

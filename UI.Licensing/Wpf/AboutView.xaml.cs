using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Licensing.Views
{
    /// <summary>
    /// The about box (AboutViewModel): version, licence holder, serial number and expiry, with the
    /// licence agreement and licence deactivation.
    /// </summary>
    [Export]
    public partial class AboutView : GarsaliaWindow
    {
        public AboutView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

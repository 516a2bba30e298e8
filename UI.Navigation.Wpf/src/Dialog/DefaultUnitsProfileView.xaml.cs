using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Navigation.Wpf.Views.Dialog
{
    /// <summary>The default units and decimal places (DefaultUnitsProfileViewModel), with Apply and Cancel.</summary>
    [Export]
    public partial class DefaultUnitsProfileView : GarsaliaWindow
    {
        public DefaultUnitsProfileView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

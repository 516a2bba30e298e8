using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Navigation.Wpf.Views.Dialog
{
    /// <summary>The default GD&amp;T options (DefaultGdtOptionsViewModel), with Apply and Cancel.</summary>
    [Export]
    public partial class DefaultGdtOptionsView : GarsaliaWindow
    {
        public DefaultGdtOptionsView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

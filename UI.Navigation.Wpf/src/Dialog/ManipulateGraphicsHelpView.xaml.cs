using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Navigation.Wpf.Views.Dialog
{
    /// <summary>How to orbit, pan and zoom the graphics view (ManipulateGraphicsHelpViewModel).</summary>
    [Export]
    public partial class ManipulateGraphicsHelpView : GarsaliaWindow
    {
        public ManipulateGraphicsHelpView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

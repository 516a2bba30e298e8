using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The application options dialog (ApplicationOptionsViewModel): one tab a page of options,
    /// OK, Cancel, Restore defaults and Delete all settings.
    /// </summary>
    [Export]
    public partial class ApplicationOptionsView : GarsaliaWindow
    {
        public ApplicationOptionsView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

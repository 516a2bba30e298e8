using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Navigation.Wpf.Views.Dialog
{
    /// <summary>The release notes (ReleaseNotesViewModel): the text of its readme, read only.</summary>
    [Export]
    public partial class ReleaseNotesView : GarsaliaWindow
    {
        public ReleaseNotesView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

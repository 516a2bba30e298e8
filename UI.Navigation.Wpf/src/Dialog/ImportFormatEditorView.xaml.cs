using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Navigation.Wpf.Views.Dialog
{
    /// <summary>
    /// The import format editor (ImportFormatEditorViewModel): fields moved between the free and
    /// the used list; Save adds the format.
    /// </summary>
    [Export]
    public partial class ImportFormatEditorView : GarsaliaWindow
    {
        public ImportFormatEditorView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

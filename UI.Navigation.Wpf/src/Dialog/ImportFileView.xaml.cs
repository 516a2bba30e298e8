using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Navigation.Wpf.Views.Dialog
{
    /// <summary>
    /// The text-file import dialog (ImportFileViewModel): how the file is read, its raw lines and
    /// the preview of what it reads as; OK imports.
    /// </summary>
    [Export]
    public partial class ImportFileView : GarsaliaWindow
    {
        public ImportFileView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

/*
 * Loads the RTF text of the window's view model into its document each time the data context
 * changes.
 */
using System.Composition;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using UI.Licensing.ViewModels;
using UI.WpfCore.WindowSupport;

namespace UI.Licensing.Views
{
    /// <summary>The licence agreement (EulaViewModel): its RTF document, read only.</summary>
    [Export]
    public partial class EulaView : GarsaliaWindow
    {
        public EulaView()
            : base()
        {
            this.InitializeComponent();
            // A context that is not a EulaViewModel yields null, which ShowDocument skips, so the
            // current text stays.
            DataContextChanged += (s, e) => ShowDocument((e.NewValue as EulaViewModel)?.DocumentSource);
        }

        private void ShowDocument(string rtf)
        {
            if (rtf == null)
                return;
            var content = new TextRange(Document.Document.ContentStart, Document.Document.ContentEnd);
            // The range spans the whole document, so Load replaces all of it.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(rtf)))
                content.Load(stream, DataFormats.Rtf);
        }
    }
}

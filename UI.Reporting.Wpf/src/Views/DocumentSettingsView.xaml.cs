using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Reporting.Wpf.Views
{
    /// <summary>
    /// A drawing's page settings (DocumentSettingsViewModel): template, paper size or custom size,
    /// orientation, or a figure's size; OK saves them.
    /// </summary>
    [Export]
    public partial class DocumentSettingsView : GarsaliaWindow
    {
        public DocumentSettingsView() : base()
        {
            InitializeComponent();
        }
    }
}

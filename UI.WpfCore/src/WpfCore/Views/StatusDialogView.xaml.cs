using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The status of a long operation (StatusDialogViewModel): its header, message and progress, cancelled where it may be.
    /// </summary>
    [Export]
    public partial class StatusDialogView : GarsaliaWindow
    {
        public StatusDialogView() : base(null)
        {
            InitializeComponent();
        }
    }
}

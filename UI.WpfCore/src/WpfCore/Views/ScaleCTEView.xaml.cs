using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The scale factor calculator (ScaleCTEViewModel): the part's material and temperatures give the instrument's scale.
    /// </summary>
    [Export]
    public partial class ScaleCTEView : GarsaliaWindow
    {
        public ScaleCTEView() : base(null)
        {
            InitializeComponent();
        }
    }
}

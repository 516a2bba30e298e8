/*
 * Window exported for composition; the container resolves its licensing service through the
 * importing constructor, while the base window is given null.
 */
using System.Composition;
using GARSALIA.Licensing;
using UI.Licensing;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// Interaction logic for DeveloperEntityView.xaml
    /// </summary>
    [Export]
    public sealed partial class DeveloperEntityView : GarsaliaWindow
    {
        [ImportingConstructor]
        public DeveloperEntityView(IGarsaliaLicensing licenseService) : base(null)
        {
            InitializeComponent();
        }
    }
}

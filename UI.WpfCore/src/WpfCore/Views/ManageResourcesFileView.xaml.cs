/*
 * Window shell whose content comes from its XAML; [Shared] makes the container hand out one
 * instance.
 */
using System.Composition;

using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    [Export]
    [Shared]
    public partial class ManageResourcesFileView : GarsaliaWindow
    {
        public ManageResourcesFileView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}

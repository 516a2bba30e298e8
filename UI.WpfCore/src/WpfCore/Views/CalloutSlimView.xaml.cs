/*
 * Compact callout view that inherits positioning, dragging and selection from CalloutViewBase, and
 * supplies its CalloutBody grid as the element whose size drives clamping.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using UI.BusinessLogic;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.WpfCore.Converters;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// Interaction logic for CalloutSlimView.xaml
    /// </summary>
    public partial class CalloutSlimView : CalloutViewBase
    {
        public override Grid CalloutGrid => CalloutBody;

        /// <summary>
        /// The base constructor sets the DataContext and mouse handlers before InitializeComponent
        /// builds the XAML content.
        /// </summary>
        public CalloutSlimView(CalloutCubbyViewModel vm, UI.Graphics3D.ViewModels.CalloutOverlayViewModel calloutOverlayVm) : base(vm, calloutOverlayVm) {
            InitializeComponent();
        }
    }
}

/*
 * Loads its XAML and nothing more; because it is exported as Shared, every import receives the
 * same view instance.
 */
using UI.WpfCore.Base;

namespace UI.Navigation.Wpf.Views.Ribbon
{
    using System.Composition;

    /// <summary>
    /// Interaction logic for AutomationRibbonView.xaml
    /// </summary>
    [Export, Shared]
    public partial class AutomationRibbonView : GarsaliaViewBase
    {
        public AutomationRibbonView()
        {
            this.InitializeComponent();
        }
    }
}

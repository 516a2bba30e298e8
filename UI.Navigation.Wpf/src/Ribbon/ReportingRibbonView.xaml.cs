/*
 * A ribbon tab view that only loads its XAML; Shared gives every import one common instance.
 */
using UI.WpfCore.Base;

namespace UI.Navigation.Wpf.Views.Ribbon
{
    using System.Composition;

    /// <summary>
    /// Interaction logic for ReportingRibbonView.xaml
    /// </summary>
    [Export, Shared]
    public partial class ReportingRibbonView : GarsaliaViewBase
    {
        public ReportingRibbonView()
        {
            this.InitializeComponent();
        }
    }
}

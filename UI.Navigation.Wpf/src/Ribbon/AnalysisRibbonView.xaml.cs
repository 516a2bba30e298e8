/*
 * A ribbon tab view with no logic beyond loading its XAML; Shared makes composition hand out one
 * instance.
 */
using UI.WpfCore.Base;

namespace UI.Navigation.Wpf.Views.Ribbon
{
    using System.Composition;

    /// <summary>
    /// Interaction logic for AnalysisRibbonView.xaml
    /// </summary>
    [Export, Shared]
    public partial class AnalysisRibbonView : GarsaliaViewBase
    {
        public AnalysisRibbonView()
        {
            this.InitializeComponent();
        }
    }
}

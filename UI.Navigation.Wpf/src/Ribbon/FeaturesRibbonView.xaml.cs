/*
 * A ribbon tab view that only loads its XAML; Shared gives every import one common instance.
 */
using UI.WpfCore.Base;

namespace UI.Navigation.Wpf.Views.Ribbon
{
    using System.Composition;

    /// <summary>
    /// Interaction logic for FeaturesRibbonView.xaml
    /// </summary>
    [Export, Shared]
    public partial class FeaturesRibbonView : GarsaliaViewBase
    {
        public FeaturesRibbonView()
        {
            this.InitializeComponent();
        }
    }
}

/*
 * Code-behind for a ribbon view that is exported as a single shared composition part and only
 * loads its XAML.
 */
using UI.WpfCore.Base;

namespace UI.Navigation.Wpf.Views.Ribbon
{
    using System.Composition;

    /// <summary>
    /// Interaction logic for AlignmentRibbonView.xaml
    /// </summary>
    [Export, Shared]
    public partial class AlignmentRibbonView : GarsaliaViewBase
    {
        public AlignmentRibbonView()
        {
            this.InitializeComponent();
        }
    }
}

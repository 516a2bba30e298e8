/*
 * Code-behind for a ribbon view that is exported as a single shared composition part and only
 * loads its XAML.
 */
using UI.WpfCore.Base;

namespace UI.Navigation.Wpf.Views.Ribbon
{
    using System.Composition;

    /// <summary>
    /// Interaction logic for CadRibbonView.xaml
    /// </summary>
    [Export, Shared]
    public partial class CadRibbonView : GarsaliaViewBase
    {
        public CadRibbonView()
        {
            this.InitializeComponent();
        }
    }
}

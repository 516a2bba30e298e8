/*
 * Code-behind for a tray of instrument items. A click anchors the shared popup to the clicked
 * element, then either shows the primary HUD model in InstHolder and marks the tray view model as
 * open, or asks the clicked instrument to become the active HUD. The view's DataContext is also
 * exposed through IView.
 */
using System.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.UI;

namespace UI.Navigation.Wpf.Views.Tree
{
	[Export]
	public partial class InstrumentTrayView : UserControl, IView
	{
	    public InstrumentTrayView()
        {
			InitializeComponent();
        }

        private void Instrument_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement element))
            {
                return;
            }

            // The placement target is set before any check on the item, so the popup is
            // re-anchored to the clicked element even when nothing else changes.
            InstPopup.PlacementTarget = element;

            if (element.DataContext is InstrumentToyViewModel vm)
            {
                if (vm.LiveInstrument != null &&
                    vm.LiveInstrument.PrimaryHudModel)
                {
                    // Clearing first means the ContentControl sees a change even when the same
                    // model object is assigned again.
                    InstHolder.Content = null;
                    InstHolder.Content = vm.Facade.InstManager.PrimaryHudModel;
                    if (DataContext is Navigation.ViewModels.Tree.InstrumentTrayViewModel trayViewModel)
                    {
                        trayViewModel.InstrumentTrayOpen = true;
                    }
                }
                else
                {
                    // A live instrument that is not the primary HUD is made the active one; an
                    // item with no live instrument does nothing.
                    if (vm.LiveInstrument != null)
                    {
                        vm.SetAsActiveHud.Execute(null);                    
                    }
                }
            }
        }

	    object IView.DataContext
	    {
	        get { return DataContext; }
	        set { DataContext = value; }
	    }
	}
}

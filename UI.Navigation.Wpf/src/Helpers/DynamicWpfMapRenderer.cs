/*
 * Keeps one WpfMap per renderer in step with a PropertyMapViewModel on the UI dispatcher. A view
 * model with no items or no map tears the current map down. A map already shown in the same grid
 * merges in the new one. Any other case disconnects the old map and renders the new one from
 * scratch.
 */
#region Using directives

using GARSALIA.Instruments;
using System;
using System.Windows.Controls;
using UI.BusinessLogic;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.UI;
using UI.Localization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using UI.Navigation.ViewModels;
using UI.Navigation.ViewModels.Tree;

#endregion

namespace UI.Navigation.Wpf.Helpers;

public class DynamicWpfMapRenderer
{
    private WpfMap? _wpfMap;

    public async Task InitializePanel(Dispatcher dispatcher, Grid propertyPanelContent, PropertyMapViewModel viewModel){
        // All work runs inside the dispatcher call, so _wpfMap is only read and written on the UI
        // thread; awaiting the returned operation waits until that work has run.
        await dispatcher.BeginInvoke(() =>
        {
            if (!viewModel.Items.Any() || viewModel.Map == null) {
                _wpfMap?.Disconnect();
                _wpfMap = null;
                return;
            }

            // Setup new view 
            var newMap = new WpfMap();
            // The second argument is true only when no map is held, that is on the first build or
            // after a teardown.
            newMap.Initialize(viewModel.Map, _wpfMap is null);

            // Comparing the held map's root grid with the target grid decides reuse: moving to a
            // different grid disconnects the old map instead of merging into it.
            if (_wpfMap?.Root.ExpanderGrid == propertyPanelContent)
            {
                using (new TimeObserver("Merging wpfMap"))
                    _wpfMap.Merge(newMap);
            }
            else 
            {
                // Just set everything from scratch
                _wpfMap?.Disconnect();
                _wpfMap = newMap;
                using (new TimeObserver("Transferring wpfMap to prop panel grid"))
                    _wpfMap.Render(propertyPanelContent);
            }
        });
    }
}

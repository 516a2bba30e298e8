/*
 * Rebuilds a view's property panel whenever its PropertyMapViewModel reports changed items. A
 * data-context change stores the view model, replaces the ItemsChanged registration token and
 * renders once. Loaded re-attaches the handler and, if an unload cleared the token, replays the
 * data-context logic so the subscription comes back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UI.Navigation.ViewModels;
using UI.Navigation.ViewModels.Tree;
using UI.Navigation.Wpf.Helpers;

namespace UI.Navigation.Wpf.Views.Tree;

public partial class SubMapView
{
    private PropertyMapViewModel _vm;
    private IDisposable          _token;

    public SubMapView()
    {
        InitializeComponent();
        DataContextChanged += SubMapView_DataContextChanged;
        Loaded += SubMapView_OnLoaded;
    }

    private void SubMapView_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Removing before adding keeps exactly one handler attached, whether or not an earlier
        // subscription is still in place.
        DataContextChanged -= SubMapView_DataContextChanged;
        DataContextChanged += SubMapView_DataContextChanged;
        // A null token means no registration exists, as on a first load before any data context or
        // after unloading, so the handler is called by hand with default arguments, which it
        // ignores.
        if (_token == null)
            SubMapView_DataContextChanged(this, default);
    }

    private async void SubMapView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // A data context of any other type leaves the previous view model and token in place.
        if (DataContext is not PropertyMapViewModel vm)
            return;

        _vm = vm;

        // Disposing the previous token first means that after a view model switch only the new one
        // can trigger rebuilds.
        _token?.Dispose();
        _token = _vm.EventManager.Register(PropertyPanelViewModelBase.Events.ItemsChanged,
                                           async _ => await InitializePanel());
        await InitializePanel();
    }

    private async System.Threading.Tasks.Task InitializePanel() 
        => await WpfContainerMapRenderer.InitializePanel(this.Dispatcher, PropertyPanelContent, _vm);


    private void SubMapView_OnUnloaded(object sender, RoutedEventArgs e)
    {
        _token?.Dispose();
        _token = null;
        // While unloaded, the view stops listening; loading it again subscribes anew.
        DataContextChanged -= SubMapView_DataContextChanged;
    }
}

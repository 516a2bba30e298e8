/*
 * Code-behind that hosts a panel built by DynamicWpfMapRenderer from the current
 * PropertyMapViewModel. Each new model becomes the render source; the view subscribes to its
 * ItemsChanged event and builds the panel at once, and every later ItemsChanged rebuilds it.
 * Dispose and the finalizer release the subscription.
 */
using System.Composition;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using UI.Interfaces.UI;
using UI.Navigation.ViewModels;
using UI.Navigation.ViewModels.Tree;
using UI.WpfCore.Views;
using System;
using UI.Navigation.Wpf.Helpers;

namespace UI.Navigation.Wpf.Views.Tree
{
    [Export]
    public partial class PropertyMapView : DockableViewBase, IView, IDisposable
    {
        /// <summary>
        /// The model InitializePanel renders; it is set before the first build.
        /// </summary>
        private PropertyMapViewModel _vm;
        /// <summary>
        /// The handle of the ItemsChanged registration; disposing it ends the subscription.
        /// </summary>
        private IDisposable _token;

        private readonly DynamicWpfMapRenderer _mapRenderer;

        public PropertyMapView()
        {
            InitializeComponent();

            _mapRenderer = new DynamicWpfMapRenderer();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Each new PropertyMapViewModel replaces the earlier ItemsChanged subscription, so only the
        /// current model rebuilds the panel; other data context values are ignored and keep the old
        /// one.
        /// </summary>
        private async void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is PropertyMapViewModel vm)) return;
            _vm = vm;

            // The old handle is disposed before the new registration, so the previous model's
            // events stop rebuilding the panel.
            _token?.Dispose();
            _token = _vm.EventManager.Register(PropertyMapViewModel.Events.ItemsChanged, async (o) => { await InitializePanel();});

            await InitializePanel();
        }

        private async Task InitializePanel()
        {
            await _mapRenderer.InitializePanel(Dispatcher, PropertyPanelContent, _vm);
        }

        public void Dispose()
        {
            _token?.Dispose();
        }

        /// <summary>
        /// The finalizer releases the subscription if Dispose was never called.
        /// </summary>
        ~PropertyMapView()
        {
            Dispose();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }       
    }
}

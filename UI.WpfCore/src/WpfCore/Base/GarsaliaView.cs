using System.Windows;
using System.Windows.Controls;
using GARSALIA.Core;
using Prism.Events;
using Telerik.Windows.Controls;
using UI.WpfCore.Base;
using UI.WpfCore.WindowSupport;
using Telerik.Windows;
using UI.WpfCore.CoreLogic;
using System.Windows.Media;

namespace UI.WpfCore.Base
{
    using Interfaces;
    using Interfaces.UI;

    /// <summary>
    ///     Basic interface for any view that as Load() or Unload()
    /// </summary>
    public abstract class GarsaliaView : UserControl
    {
        /// <summary>
        /// Unlike GarsaliaViewBase, this view resolves no view model. It uses whatever DataContext is
        /// set when the Loaded and Unloaded events fire.
        /// </summary>
        protected GarsaliaView()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as IViewStateAware)?.Load(this.FindAncestor<GarsaliaWindow>());
            this.OnLoad();
        }

        protected virtual void OnLoad() { }
        protected virtual void OnUnload() { }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            (DataContext as IViewStateAware)?.Unload();
            this.OnUnload();
        }
    }
}

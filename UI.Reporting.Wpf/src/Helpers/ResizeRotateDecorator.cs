/*
 * Manages one adorner on the adorner layer above this control for the item in its DataContext.
 * ShowDecorator shows the adorner, creating it on demand, or hides it. IsLocked keeps a newly
 * shown adorner hidden, and an AdornerType change rebuilds it. IsContentHitTestVisible is
 * recomputed as neither locked nor showing the decorator. Unloading removes the adorner from the
 * layer.
 */
using Prism.Regions;
using UI.Reporting.Wpf.Adorners;
using System.Windows;
using System.Windows.Documents;
using UI.BusinessLogic.ViewModels.Toys.Drawings;

namespace UI.Reporting.Wpf.Helpers
{
    /// <summary>
    /// Control that shows resize and rotate adorners for a drawing item
    /// </summary>
    public class ResizeRotateDecorator : System.Windows.Controls.Control
    {
        #region Fields

        /// <summary>
        /// Null until CreateAdorner finds an adorner layer, and reset to null by RemoveAdorner.
        /// </summary>
        private Adorner adorner;

        #endregion

        #region Dependency Properties

        public bool ShowDecorator
        {
            get { return (bool)GetValue(ShowDecoratorProperty); }
            set { SetValue(ShowDecoratorProperty, value); }
        }
        public static readonly DependencyProperty ShowDecoratorProperty =
            DependencyProperty.Register("ShowDecorator", typeof(bool), typeof(ResizeRotateDecorator), new FrameworkPropertyMetadata(false, OnShowDecoratorChanged));
        private static void OnShowDecoratorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResizeRotateDecorator dw = (ResizeRotateDecorator)d;

            if ((bool)e.NewValue)
            {
                dw.ShowAdorner();
            }
            else
            {
                dw.HideAdorner();
            }
            // Content hit testing is on only while the item is unlocked and the decorator is off:
            // unlocked and hidden gives true, shown or locked gives false.
            dw.IsContentHitTestVisible = !dw.IsLocked && !dw.ShowDecorator;
        }

        public static readonly DependencyProperty IsLockedProperty =
            DependencyProperty.Register("IsLocked", typeof(bool), typeof(ResizeRotateDecorator), new PropertyMetadata(false, OnIsLockedChanged));
        /// <summary>
        /// Only hit testing is recomputed here; an adorner that is already visible stays visible
        /// until ShowDecorator changes.
        /// </summary>
        private static void OnIsLockedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ResizeRotateDecorator drawingItemWrapper = (ResizeRotateDecorator)dependencyObject;

            drawingItemWrapper.IsContentHitTestVisible = !drawingItemWrapper.IsLocked && !drawingItemWrapper.ShowDecorator;
        }

        public static readonly DependencyProperty AdornerTypeProperty =
            DependencyProperty.Register("AdornerType", typeof(AdornerType), typeof(ResizeRotateDecorator), new PropertyMetadata(AdornerType.ResizeAndRotate, OnAdornerTypeChanged));
        /// <summary>
        /// A type change replaces the adorner even while the decorator is off; CreateAdorner then
        /// keeps the new one hidden.
        /// </summary>
        private static void OnAdornerTypeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ResizeRotateDecorator wrapper = (ResizeRotateDecorator)dependencyObject;

            wrapper.RemoveAdorner();

            wrapper.CreateAdorner();
        }

        /// <summary>
        /// The registered default is false, but the constructor sets true, matching an unlocked
        /// item with the decorator off.
        /// </summary>
        public static readonly DependencyProperty IsContentHitTestVisibleProperty =
            DependencyProperty.Register("IsContentHitTestVisible", typeof(bool), typeof(ResizeRotateDecorator), new PropertyMetadata(false));
        public bool IsContentHitTestVisible
        {
            get => (bool)GetValue(IsContentHitTestVisibleProperty);
            set => SetValue(IsContentHitTestVisibleProperty, value);
        }

        /// <summary>
        /// Either resize only => Two Adorners or resize and rotate
        /// </summary>
        public AdornerType AdornerType
        {
            get => (AdornerType)GetValue(AdornerTypeProperty);
            set => SetValue(AdornerTypeProperty, value);
        }

        public bool IsLocked
        {
            get => (bool)GetValue(IsLockedProperty);
            set => SetValue(IsLockedProperty, value);
        }
        #endregion

        #region Constructors

        public ResizeRotateDecorator()
        {
            // Add handler for unloading
            Unloaded += OnUnloaded;
            IsContentHitTestVisible = true;
        }

        #endregion

        #region Private Handlers

        private void HideAdorner()
        {
            if (adorner != null)
            {
                adorner.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// A freshly created adorner gets its visibility inside CreateAdorner, so this method
        /// returns right after creating it.
        /// </summary>
        private void ShowAdorner()
        {
            if (adorner == null)
            {
                // Adorner hasn't been created yet. Do it
                CreateAdorner();
                return;
            }

            // A locked item keeps its adorner hidden even when ShowDecorator is true.
            if (!IsLocked)
            {
                adorner.Visibility = Visibility.Visible;
            }
        }

        private void CreateAdorner()
        {
            // Returns null when no adorner layer is above this control, for example before it is
            // in the visual tree; then no adorner is created and the next ShowAdorner tries again.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                // The adorners are built for the wrapper in DataContext; any DataContext that is
                // not a ContentControl reaches them as null.
                System.Windows.Controls.ContentControl vm = DataContext as System.Windows.Controls.ContentControl;

                switch (AdornerType)
                {
                    case AdornerType.ResizeAndRotate:
                        adorner = new ResizeRotateAdorner(vm);
                        break;
                    case AdornerType.ResizeOnly:
                        adorner = new ResizeAdorner(vm);
                        break;
                    case AdornerType.RotateOnly:
                        adorner = new RotateAdorner(vm);
                        break;
                    case AdornerType.TwoPoints:
                        adorner = new TwoPointAdorner(vm);
                        break;
                }

                layer.Add(adorner);
                if (ShowDecorator)
                {
                    adorner.Visibility = IsLocked ? Visibility.Hidden : Visibility.Visible;
                }
                else
                {
                    // A new adorner starts hidden while the decorator is off, locked or not.
                    adorner.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Removes the adorner from the layer and clears the field, so a later ShowAdorner or type
        /// change builds a new one.
        /// </summary>
        private void RemoveAdorner()
        {
            if (adorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    layer.Remove(adorner);
                }
                adorner = null;
            }
        }

        /// <summary>
        /// Detaches the adorner when the control leaves the tree; the handler then unsubscribes
        /// itself.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            RemoveAdorner();

            // Remove the unloaded handler
            this.Unloaded -= OnUnloaded;
        }

        #endregion
    }
}

/*
 * Hosts one drawing item's view as a ContentControl tied to a toy view model. The constructor
 * applies the item style, initializes the wrapper through DrawingWrapperHelper and stores the view
 * model. On first Loaded it copies an actual size into the view model when none was set and syncs
 * Selectable. On first Unloaded it leaves edit mode and notifies the view model. While InEditMode
 * is true, mouse events are marked handled so they stop here. SetContent wraps content in a
 * stretching Viewbox when Scale is set; callout views also push their size into the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Reporting.Wpf.Views;

namespace UI.Reporting.Wpf.Helpers
{
    public class DrawingItemWrapper : ContentControl, IDrawingItemView
    {
        #region Fields

        private DrawingItemBaseToyViewModel _toyViewModel;

        #endregion

        #region Constructors

        /// <summary>
        /// AdornerType and Scale default to resize-and-rotate and no scaling; ContentRegionWrapper
        /// passes ResizeOnly.
        /// </summary>
        public DrawingItemWrapper(DrawingItemBaseToyViewModel toyVm, AdornerType adornerType = AdornerType.ResizeAndRotate, bool scale = false)
        {
            // Style becomes null when no resource named DrawingItemStyle is in reach.
            Style = TryFindResource("DrawingItemStyle") as Style;
            DrawingWrapperHelper.Initialize(this, toyVm);

            //store toy viewmodel
            _toyViewModel = toyVm;

            //give better default value
            InEditMode = false;

            AdornerType = adornerType;

            Scale = scale;

            // Both handlers unsubscribe themselves, so each runs once per wrapper even if the
            // wrapper is loaded or unloaded again.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Loaded, Events

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;

            //size wasn't ready on creation of the calloutmarkerviewmodel
            var toyData = _toyViewModel;
            // Adopts the layout size only when the view model width is NaN or infinite and layout
            // produced a positive width; for example, a NaN width with ActualWidth 120 and
            // ActualHeight 40 sets both the view model and the wrapper to 120 by 40.
            if (toyData != null && toyData.Width.IsNaNOrInfinity() && ActualWidth > 0)
            {
                toyData.Width = ActualWidth;
                toyData.Height = ActualHeight;
                Width = ActualWidth;
                Height = ActualHeight;
            }
            // Picks up the Selectable value AddToCanvas stored on the view model before the
            // wrapper loaded.
            Selectable = ToyViewModel.Selectable;

            ToyViewModel.OnLoadedToView();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;

            // Leaving edit mode here triggers InEditModeChanged, so subclasses see
            // OnEditModeChanged before the view model is told it was unloaded.
            InEditMode = false;

            ToyViewModel.OnUnloadedFromView();
        }
        #endregion

        #region DP

        public static readonly DependencyProperty InEditModeProperty =
           DependencyProperty.Register("InEditMode", typeof(bool), typeof(DrawingItemWrapper), new PropertyMetadata(false, InEditModeChanged));

        public static readonly DependencyProperty SelectableProperty =
            DependencyProperty.Register("Selectable", typeof(bool), typeof(DrawingItemWrapper), new PropertyMetadata(false));

        public static readonly DependencyProperty AdornerTypeProperty =
            DependencyProperty.Register("AdornerType", typeof(AdornerType), typeof(DrawingItemWrapper), new PropertyMetadata(AdornerType.ResizeAndRotate));

        /// <summary>
        /// Forwards each change of InEditMode to the virtual OnEditModeChanged hook.
        /// </summary>
        private static void InEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DrawingItemWrapper wrapper && e.NewValue is bool inEditMode)
            {
                wrapper.InEditMode = inEditMode;
                wrapper.OnEditModeChanged();
            }
        }

        #endregion

        #region Props
        public DrawingItemBaseToyViewModel ToyViewModel => _toyViewModel;

        public bool InEditMode
        {
            get { return (bool)GetValue(InEditModeProperty); }
            set { SetValue(InEditModeProperty, value); }
        }

        /// <summary>
        /// Hook for derived wrappers to react to edit mode changes; it does nothing here.
        /// </summary>
        public virtual void OnEditModeChanged()
        {

        }

        public bool Selectable
        {
            get { return (bool)GetValue(SelectableProperty); }
            set { SetValue(SelectableProperty, value); }
        }

        /// <summary>
        /// Keeps wrapper and view model sizes equal to the callout content's rendered size, then
        /// asks the facade to refresh the item.
        /// </summary>
        private void ContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Width = e.NewSize.Width;
            Height = e.NewSize.Height;
            ToyViewModel.Height = Height;
            ToyViewModel.Width = Width;
            ToyViewModel.Facade.RequestRefresh(ToyViewModel);
        }

        /// <summary>
        /// Either resize only => Two Adorners or resize and rotate
        /// </summary>
        public AdornerType AdornerType
        {
            get { return (AdornerType)GetValue(AdornerTypeProperty); }
            set { SetValue(AdornerTypeProperty, value); }
        }

        /// <summary>
        /// Should be scaled to the size of the wrapper?
        /// </summary>
        public bool Scale { get; set; }

        #endregion

        #region OnMouse(Left)ButtonUp/Down, OnMouseWheel, ...

        /// <summary>
        /// Marks the left button down event as handled while in edit mode
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // In edit mode the event stops here; outside edit mode Handled is set to false,
            // overriding whatever the base call set.
            e.Handled = InEditMode;
        }

        /// <summary>
        /// Marks the left button up event as handled while in edit mode
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            e.Handled = InEditMode;
        }

        /// <summary>
        /// Marks the wheel event as handled while in edit mode
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            e.Handled = InEditMode;
        }

        /// <summary>
        /// Marks the middle button down event as handled while in edit mode
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the middle button is affected; other buttons keep whatever the base call set.
            if (e.ChangedButton == MouseButton.Middle)
            {
                e.Handled = InEditMode;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            e.Handled = InEditMode;
        }
        #endregion

        #region IDrawingItemView Implementation

        /// <summary>
        /// Set the content with a scale property
        /// </summary>
        /// <param name="content"></param>
        public void SetContent(object content)
        {
            // Content that is not a FrameworkElement is ignored and the previous Content stays.
            if (content is not FrameworkElement fe)
                return;
            //special case of a content view with an size to resize the toy
            if (fe is DrawingCalloutView || fe is DrawingCalloutSlimView)
            {
                // Callout content drives the item size, and UpdateLayout forces a layout pass so
                // the first SizeChanged can arrive immediately.
                fe.SizeChanged += ContentSizeChanged;
                fe.UpdateLayout();
            }
            if (Scale && fe != null)
            {
                fe.HorizontalAlignment = HorizontalAlignment.Stretch;
                fe.VerticalAlignment = VerticalAlignment.Stretch;
                // Stretch.Fill sizes the content to the wrapper without keeping its aspect ratio;
                // DrawingItemCanvas unwraps this Viewbox when disposing or replacing table
                // content.
                var viewbox = new Viewbox
                {
                    Child = fe,
                    Stretch = System.Windows.Media.Stretch.Fill
                };

                Content = viewbox;
            }
            else
            {
                Content = fe;
            }
        }
        /// <summary>
        /// Maps the interface's DataContext onto the element's own DataContext, so bindings and the
        /// interface share one value.
        /// </summary>
        object IDrawingItemView.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }
        #endregion
    }
}

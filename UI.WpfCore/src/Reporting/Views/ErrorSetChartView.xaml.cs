/*
 * Shows an error set chart and adds image export, a restyle for reports, and keyboard and mouse
 * pan and zoom. Mouse pan and zoom exist only after SetChartAndZoomBehavior adds the behavior. The
 * chart's Loaded handler registers window shortcuts only when that behavior is present, and only
 * once per host window. The delete and deselect actions call the chart's ErrorSetChartViewModel,
 * and FitDetails is passed on to that view model's FacadeHolder. ChartItemStyle picks each point's
 * template by whether its bound item carries a delete command.
 */
#region Using directives

using System.Windows;
using System.Windows.Input;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.UI;
using UI.WpfCore.Base;
using UI.WpfCore.ViewModels;
using System.Windows.Media.Imaging;
using System;
using System.Composition;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Key = UI.Interfaces.UI.Key;
using ModifierKeys = UI.Interfaces.UI.ModifierKeys;
using Size = System.Windows.Size;

#endregion

namespace UI.Reporting.Views
{
    /// <summary>
    ///     Interaction logic for ErrorSetChartView.xaml
    /// </summary>
    [Export]
    public partial class ErrorSetChartView : GarsaliaViewBase, ISupportDialog
    {
        /// <summary>
        /// Null until SetChartAndZoomBehavior runs; DisableInteraction tests it, so it also gates
        /// shortcut registration.
        /// </summary>
        private ChartPanAndZoomBehavior _chartAndZoomBehavior;

        /// <summary>
        /// Window that already holds this view's keyboard shortcuts, so Loaded adds them only once.
        /// </summary>
        private IGarsaliaWindow _shortcutsWindow;
        /// <summary>
        /// Each change is pushed to the view model's FacadeHolder by
        /// FitDetailsPropertyChangedCallback.
        /// </summary>
        public static readonly DependencyProperty FitDetailsProperty =
            DependencyProperty.Register(nameof(FitDetails), typeof( object ), typeof( ErrorSetChartView ),
                                        new PropertyMetadata(null, FitDetailsPropertyChangedCallback));

        /// <summary>
        /// Both flags default to false and have no change callback here.
        /// </summary>
        public static readonly DependencyProperty ShowErrorPointsProperty =
            DependencyProperty.Register(nameof(ShowErrorPoints), typeof( bool ), typeof( ErrorSetChartView ),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty ShowChartTitleProperty =
            DependencyProperty.Register(nameof(ShowChartTitle), typeof( bool ), typeof( ErrorSetChartView ),
                                        new PropertyMetadata(false));

        public ErrorSetChartView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Renders the view's current visuals into a width by height bitmap at 96 DPI, where one
        /// unit equals one pixel, and writes it to filePath, replacing any existing file.
        /// </summary>
        public void SaveAsImage(string filePath, string imageType, int width, int height )
        {
            var rtb   = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(this);

            BitmapEncoder encoder;
            // Matching is exact and case-sensitive: only "JPG" and "GIF" pick those encoders, so
            // "jpg", "PNG" or any unknown string all produce PNG.
            switch (imageType)
            {
                case "JPG":
                    encoder = new JpegBitmapEncoder();
                    break;
                case "GIF":
                    encoder = new GifBitmapEncoder();
                    break;
                default:
                    encoder = new PngBitmapEncoder();
                    break;
            }

            encoder.Frames.Add(BitmapFrame.Create(rtb));

            using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
            {
                encoder.Save(fs);
            }
        }

        /// <summary>
        /// Configures the ErrorSetChartView to use inverted colors for reporting purposes.
        /// </summary>
        public void ConfigureViewForReporting()
        {
            // Removing the pan and zoom behavior turns off mouse pan and zoom for this chart; the
            // Contains check covers a behavior that was never added or was already removed.
            if (this.ErrorSetCartesianChart.Behaviors.Contains(_chartAndZoomBehavior))
            {
                this.ErrorSetCartesianChart.Behaviors.Remove(_chartAndZoomBehavior);
            }

            // Both lookups are cast to SolidColorBrush, so a resource of another type throws here;
            // a missing foreground resource gives null, and the Color read below then throws.
            var foregroundBrush = ((SolidColorBrush)Application.Current.TryFindResource("ReportingForegroundBrush"));

            var boxBorderBrush = ((SolidColorBrush)Application.Current.TryFindResource("ReportingBackgroundBrush"));

            var lineStyle = new Style(typeof(Line));
            // Color is a struct, so changing A alters only this copy; 204 of 255 gives the grid
            // lines about 80% opacity, while text keeps the full brush.
            var axisColor = foregroundBrush.Color;
            axisColor.A = 204;
            lineStyle.Setters.Add(new Setter(Line.StrokeProperty, new SolidColorBrush(axisColor)));

            this.ChartTitleHeader.Foreground = foregroundBrush;

            this.HorizontalAxisTextBox.Foreground = foregroundBrush;
            this.VerticalAxisTextBox.Foreground = foregroundBrush;

            var textBlockStyle = new Style(typeof(TextBlock));
            textBlockStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, foregroundBrush));

            // One shared style recolors the tick labels of both axes.
            this.horAxis.LabelStyle = textBlockStyle;
            this.verAxis.LabelStyle = textBlockStyle;

            this.ZeroAxis.Foreground = foregroundBrush;

            //Telerik charts maintain their own colors, style them with the reporting house colors
            this.ErrorSetCartesianChart.Grid.MajorXLineStyle = lineStyle;
            this.ErrorSetCartesianChart.Grid.MajorYLineStyle = lineStyle;

            this.ErrorSetCartesianChart.Background = boxBorderBrush;
        }


        #region Properties

        /// <summary>
        /// Null whenever the data context does not implement IDriveDialog.
        /// </summary>
        public IDriveDialog Driver => this.DataContext as IDriveDialog;

        #endregion Properties

        #region Methods

        /// <summary>
        /// The chart's DataContext must be an ErrorSetChartViewModel; any other value makes the
        /// cast throw when the shortcut fires.
        /// </summary>
        private void DeselectAll()
        {
            ((ErrorSetChartViewModel) this.ErrorSetCartesianChart.DataContext).DeselectAll();
        }

        private void ZoomChart(bool zoomIn)
        {
            // The zoom shortcuts are registered on the whole window, so this check limits them to
            // times when the pointer is over this view.
            if (!this.IsMouseOver)
            {
                return;
            }

            // Each step scales both axes by 8% of the current zoom: 1.0 becomes 1.08 going in, and
            // 1.08 becomes 0.9936 going out, so zooming in and then out does not land exactly on
            // the start.
            var currentZoomWidth  = this.ErrorSetCartesianChart.Zoom.Width;
            var currentZoomHeight = this.ErrorSetCartesianChart.Zoom.Height;

            double newZoomWidth, newZoomHeight;
            if (zoomIn)
            {
                newZoomWidth  = currentZoomWidth + .08 * currentZoomWidth;
                newZoomHeight = currentZoomHeight + .08 * currentZoomHeight;
            }
            else
            {
                newZoomWidth  = currentZoomWidth - .08 * currentZoomWidth;
                newZoomHeight = currentZoomHeight - .08 * currentZoomHeight;
            }

            var newZoom = new Size(newZoomWidth, newZoomHeight);

            // Plot size is the chart's size minus its margins, times the zoom factor, taken before
            // the new zoom is applied.
            var oldPlotWidth = (this.ErrorSetCartesianChart.ActualWidth - this.ErrorSetCartesianChart.Margin.Left - this.ErrorSetCartesianChart.Margin.Right) *
                               this.ErrorSetCartesianChart.Zoom.Width;
            var oldPlotHeight = (this.ErrorSetCartesianChart.ActualHeight - this.ErrorSetCartesianChart.Margin.Top - this.ErrorSetCartesianChart.Margin.Bottom) *
                                this.ErrorSetCartesianChart.Zoom.Height;
            var relative = Mouse.GetPosition(this.ErrorSetCartesianChart);

            // relPos is the fraction of the zoomed plot under the pointer, with the pan offset
            // removed; keeping it fixed anchors the zoom at the pointer.
            var relPosX = (relative.X - this.ErrorSetCartesianChart.PanOffset.X) / oldPlotWidth;
            var relPosY = (relative.Y - this.ErrorSetCartesianChart.PanOffset.Y) / oldPlotHeight;

            this.ErrorSetCartesianChart.Zoom = newZoom;

            var plotWidth = (this.ErrorSetCartesianChart.ActualWidth - this.ErrorSetCartesianChart.Margin.Left - this.ErrorSetCartesianChart.Margin.Right) * newZoom.Width;
            var plotHeight = (this.ErrorSetCartesianChart.ActualHeight - this.ErrorSetCartesianChart.Margin.Top - this.ErrorSetCartesianChart.Margin.Bottom) * newZoom.Height;

            // Pan is chosen so the same fraction lands under the pointer again. Example: a plot
            // 500 wide at zoom 1 with pan 0 and the pointer at 100 gives relPosX 0.2. At zoom 1.08
            // the plot is 540 wide, newPanX is 0.2*540-100 = 8 and PanOffset.X becomes -8, so
            // (100+8)/540 is 0.2 again.
            var newPanX = relPosX * plotWidth - relative.X;
            var newPanY = relPosY * plotHeight - relative.Y;

            this.ErrorSetCartesianChart.PanOffset = new Point(-newPanX, -newPanY);
        }

        private async void RemoveSelectedPointsFromErrorSet()
        {
            // DeselectAll runs only once the awaited deletion has completed, clearing whatever
            // selection remains.
            await ((ErrorSetChartViewModel) this.ErrorSetCartesianChart.DataContext).DeleteSelectedPoints();
            this.DeselectAll();
        }

        #endregion Methods

        private void ErrorSetCartesianChart_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Without the pan and zoom behavior no shortcuts are registered; if
            // SetChartAndZoomBehavior runs after this Loaded, shortcuts are added only if the
            // chart raises Loaded again.
            if (this.DisableInteraction)
                return;

            var mainWindow = Window.GetWindow(this) as IGarsaliaWindow;
            // A host that is not an IGarsaliaWindow, or the same window as last time, means there
            // is nothing to add.
            if (mainWindow == null || ReferenceEquals(mainWindow, _shortcutsWindow))
            {
                return;
            }
            _shortcutsWindow = mainWindow;

            var deletePointsShortcut =
                new KeyboardShortcut(RemoveSelectedPointsFromErrorSet, Key.Delete, ModifierKeys.None);
            var deselectAllShortcut =
                new KeyboardShortcut(DeselectAll, Key.Escape, ModifierKeys.Shift | ModifierKeys.Control);
            var zoomInShortcut          = new KeyboardShortcut(()=>ZoomChart(true), Key.F10, ModifierKeys.Control);
            var zoomOutShortcut         = new KeyboardShortcut(()=>ZoomChart(false), Key.F12, ModifierKeys.Control);
            var zoomInSecondaryShortcut = new KeyboardShortcut(()=>ZoomChart(true), Key.U, ModifierKeys.Control);
            var zoomOutSecondaryShortcut = new KeyboardShortcut(()=>ZoomChart(false), Key.W, ModifierKeys.Control);

            // The set is pushed once per host window, so reloading the view does not add duplicates.
            mainWindow.WindowShortcuts.Push(deletePointsShortcut);
            mainWindow.WindowShortcuts.Push(deselectAllShortcut);
            mainWindow.WindowShortcuts.Push(zoomInShortcut);
            mainWindow.WindowShortcuts.Push(zoomOutShortcut);
            mainWindow.WindowShortcuts.Push(zoomInSecondaryShortcut);
            mainWindow.WindowShortcuts.Push(zoomOutSecondaryShortcut);
        }
        
        #region Dependency Properties

        private static void FitDetailsPropertyChangedCallback(DependencyObject dependencyObject,
                                                              DependencyPropertyChangedEventArgs
                                                                  dependencyPropertyChangedEventArgs)
        {
            // If the target is not this view, or its DataContext is not yet an
            // ErrorSetChartViewModel, the value is dropped; nothing in this class passes it on
            // later when the data context arrives.
            var errorSetChartView = dependencyObject as ErrorSetChartView;
            var viewModel         = errorSetChartView?.DataContext as ErrorSetChartViewModel;

            if (viewModel != null)
            {
                // A value that does not implement IFitDetailsBindable is passed on as null, which
                // clears FacadeHolder.
                viewModel.FacadeHolder = dependencyPropertyChangedEventArgs.NewValue as IFitDetailsBindable;
            }
        }

        public bool ShowErrorPoints
        {
            get => (bool) this.GetValue(ShowErrorPointsProperty);

            set => this.SetValue(ShowErrorPointsProperty, value);
        }
        public object FitDetails
        {
            get => this.GetValue(FitDetailsProperty);

            set => this.SetValue(FitDetailsProperty, value);
        }

        /// <summary>
        /// Set's the ChartAndZoom behavior lazily. Once all behaviors have been added, there is rendering issues with chart view.
        /// Lazily setting the behavior after the error set chart has been displayed in Drive Dialog
        /// fixes those rendering issues.
        /// </summary>
        public void SetChartAndZoomBehavior()
        {
            // Returns early once the behavior exists, so repeated calls never add a second
            // behavior to the chart.
            if (_chartAndZoomBehavior != null)
            {
                return;
            }

            _chartAndZoomBehavior = GetChartAndZoomBehavior();
            this.ErrorSetCartesianChart.Behaviors.Add(_chartAndZoomBehavior);
        }

        private static ChartPanAndZoomBehavior GetChartAndZoomBehavior()
        {
            // Pan and zoom are both enabled along both axes.
            var chartPanAndZoomBehavior = new ChartPanAndZoomBehavior()
                                          {
                                              PanMode             = ChartPanZoomMode.Both,
                                              ZoomMode            = ChartPanZoomMode.Both,
                                              DragMode            = ChartDragMode.None,
                                              MouseWheelMode      = ChartMouseWheelMode.PanAndZoom,
                                              DragToZoomThreshold = 25,
                                          };

            //Zoom by CTRL+Click-Drag Rectangle
            var zoomSelection = new ChartKeyCombination();
            zoomSelection.Keys.Add(System.Windows.Input.Key.LeftCtrl);
            zoomSelection.MouseButtons.Add(MouseButton.Left);
            chartPanAndZoomBehavior.DragToZoomKeyCombinations.Add(zoomSelection);

            //Alt: zoom by RightCTRL+Click-Drag
            var zoomSelectionAlt = new ChartKeyCombination();
            zoomSelectionAlt.Keys.Add(System.Windows.Input.Key.RightCtrl);
            zoomSelectionAlt.MouseButtons.Add(MouseButton.Left);
            chartPanAndZoomBehavior.DragToZoomKeyCombinations.Add(zoomSelectionAlt);

            //Pan with middle mouse button
            var panMiddleMouse = new ChartKeyCombination();
            panMiddleMouse.MouseButtons.Add(MouseButton.Middle);
            chartPanAndZoomBehavior.DragToPanKeyCombinations.Add(panMiddleMouse);

            //Alt: Pan with Space+Click Drag
            var panSpaceDown = new ChartKeyCombination();
            panSpaceDown.Keys.Add(System.Windows.Input.Key.Space);
            panSpaceDown.MouseButtons.Add(MouseButton.Left);
            chartPanAndZoomBehavior.DragToPanKeyCombinations.Add(panSpaceDown);

            return chartPanAndZoomBehavior;
        }

        /// <summary>
        /// True only until SetChartAndZoomBehavior has created the behavior.
        /// </summary>
        private bool DisableInteraction => _chartAndZoomBehavior == null;

        /// <summary>
        /// Gets or sets the ShowChartTitle
        /// </summary>
        public bool ShowChartTitle
        {
            get { return (bool) this.GetValue(ShowChartTitleProperty); }
            set { this.SetValue(ShowChartTitleProperty, value); }
        }

        #endregion Dependency Properties
    }
    /// <summary>
    /// Chooses a data template per chart point: DefaultTemplate only when the point wraps an
    /// ErrorItemWrapper whose GetDeleteCommand is set, and BlankTemplate for anything else,
    /// including items that are not categorical points.
    /// </summary>
    public class ChartItemStyle : DataTemplateSelector
    {
        public DataTemplate BlankTemplate { get; set; }

        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CategoricalDataPoint dataPoint
                && dataPoint.DataItem is UI.BusinessLogic.Bindables.Components.ErrorItemWrapper wrapper
                && wrapper.GetDeleteCommand != null)
            {
                return DefaultTemplate;
            }
            return BlankTemplate;
        }
    }
}

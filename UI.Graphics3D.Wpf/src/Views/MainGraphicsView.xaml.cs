/*
 * A WPF user control that hosts the 3D graphics pane with its HUD, graphics controls, color bar
 * and overlays, and uses the DataContext as its view model. Each DataContext change registers this
 * view with the view model as its screenshot source. The graphics getters read through that view
 * model on every access. A single validation method decides both whether a drag shows the drop
 * border and what a drop does. Size changes of the view, the color bar or the HUD recompute the
 * region where labels may be laid out.
 */
using CommonServiceLocator;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using System;
using System.Composition;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UI.BusinessLogic;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Settings;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Data.Data;
using UI.Graphics3D.ViewModels;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Measures;
using UI.Interfaces.Reports;
using UI.Settings.Managers;
using UI.Settings.Settings;
using UI.WpfCore.Behaviors;

namespace UI.Graphics3D.Views
{
    [Export]
    public partial class MainGraphicsView : UserControl, IViewWithGraphics, ICanTakeScreenshots, IDisposable
    {
        /// <summary>
        /// A hard cast: a DataContext of another type throws InvalidCastException, and a null
        /// DataContext makes any member access through this property throw.
        /// </summary>
        private MainGraphicsViewModel ViewModel => (MainGraphicsViewModel)DataContext;

        [ImportingConstructor]
        public MainGraphicsView(IServiceLocator serviceLocator)
        {
            // In unit tests the XAML, the pane manager startup and the HUD resize hook are skipped.
            if (!Globals.InUnitTest)
            {
                InitializeComponent();

                serviceLocator.GetInstance<IGraphicsPaneMgrController>().OnAppStartup();
                // The HUD calls this when it resizes, so the label region follows HUD layout
                // changes as well as size changes of the view itself.
                HudView.ResizeAction = UpdateAutoArrangeRegion;
            }

            // This is subscribed in unit tests too, and Dispose removes it.
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext makes this throw, because ViewModel is read before the
            // assignment.
            ViewModel.ViewForScreenshots = this;
        }

        #region IViewWithGraphics

        /// <summary>
        /// Each call reads through the current view model, so after a DataContext change these
        /// return the new view model's pane, overlay and settings.
        /// </summary>
        public IGraphicsPane GetGraphicsPane => ViewModel.GraphicsPaneViewModel.GraphicsPane;

        public IColorBarOverlay GetColorBarOverlay => ViewModel.GraphicsPaneViewModel.ColorBarOverlay;

        public IGraphicSettings GetGraphicsSettings => ViewModel.GraphicsPaneViewModel.GraphicSettings;

        #endregion

        #region Drag / Drop

        private void Container_OnDrop(object sender, DragEventArgs e)
        {
            // The border is hidden before any drop handling, so it disappears whether or not the
            // drop leads to an action.
            ResetDropBorder();
            InnerDropLogic(e);
        }

        /// <summary>
        /// Because this is async void, Container_OnDrop returns at the first await, and exceptions
        /// from the awaited commands do not reach it.
        /// </summary>
        private async void InnerDropLogic(DragEventArgs e)
        {
            // The drop is validated again here rather than reusing the drag-enter result, so state
            // that changed during the drag, such as a measurement having started, is taken into
            // account.
            var target = ValidDrop(e);

            if (target is IMeasurementTarget device)
            {
                IInstrumentToyViewModel vm = ViewModel.Facade.InstManager.PrimaryHudModel;
                if (vm == null || vm.LiveInstrument.PerformingMeasurement)
                    return;

                ViewModel.Facade.PlayToysManager.StopPlayback();
                await new SetMeasurementTargetCommand(vm.Facade, (Instrument)vm.GetToy(), device).Run();
            }
            else if (target is ReportToy report)
            {
                await ShowReportUserAction.ShowReportForToys(report.Yield());
            }
            else if (target is DrawingToy sketch)
            {
                IoC.Current.Container.GetInstance<IDrawingManager>().ShowEditor(sketch);
            }
            else if (target is WatchWindowToy watchWindow)
            {
                // When there is no primary HUD model, the watch window is shown with a null toy.
                WatchWindowManager.Show(watchWindow, ViewModel.Facade.InstManager.PrimaryHudModel?.Toy);
            }
        }

        private void Container_OnDragEnter(object sender, DragEventArgs e)
        {
            if (ValidDrop(e) != null)
            {
                DropBorder.Visibility = Visibility.Visible;
                // NOTE: do nothing. Inner control (same as ValidDrop check) has to handle the actual drop
            }
            else
            {
                // Setting the effects to None shows the no-drop cursor, and marking the event
                // handled stops it from going to other handlers.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void Container_OnDragLeave(object sender, DragEventArgs e)
        {
            ResetDropBorder();
        }

        private void ResetDropBorder()
        {
            DropBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns the toy to act on, the raw data object for file drops, or null. For example,
        /// dragging two cubbies returns null. A measurement target also needs a measurement-target
        /// view model and a primary HUD instrument that is not measuring.
        /// </summary>
        private object ValidDrop(DragEventArgs e)
        {
            IDataObject data = e.Data;
            if (data == null)
                return null;

            // The "DragData" format is checked first, so a data object that also carries files is
            // judged only by its cubbies.
            if (data.GetDataPresent("DragData"))
            {
                var args = data.GetData("DragData") as DropIndicationDetails;
                var cubbies = args?.CurrentDraggedCubbies;
                if (cubbies == null || cubbies.Count != 1)
                    return null;

                // Convert to appropriate toy type
                CubbyViewModel cvm = cubbies[0];
                Toy toy = cvm.GetToy();

                if (toy is IMeasurementTarget)
                {
                    if (!(cvm.GetToyViewModel() is IMeasurementTargetViewModel))
                        return null;

                    IInstrumentToyViewModel vm = ViewModel.Facade.InstManager.PrimaryHudModel;
                    if (vm == null || vm.LiveInstrument.PerformingMeasurement)
                        return null;

                    return toy;
                }
                if (toy is ReportToy)
                {
                    return toy;
                }
                if (toy is DrawingToy)
                {
                    return toy;
                }
                if (toy is WatchWindowToy)
                {
                    return toy;
                }
            }
            // Just use data
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // The data object itself matches none of the toy branches in InnerDropLogic, so a
                // file drop passes the drag-enter check but the drop takes no action here.
                return data;
            }

            return null;
        }

        #endregion

        #region Screenshot

        /// <summary>
        /// Hiding the overlays, rendering and restoring them all run in one dispatcher call. The
        /// HUD, the controls and the toasts are set back to Visible afterwards, whatever their
        /// visibility was before the capture.
        /// </summary>
        public async Task<System.Drawing.Image> TakeScreenshot()
        {
            Bitmap bitmap = null;

            // requires UI thread

            await IoC.Current.Container.GetInstance<UI.Injection.IDispatcher>().BeginInvoke(() =>
            {
                // Hide instruments
                HudView.Visibility = Visibility.Collapsed;
                GfxControls.Visibility = Visibility.Collapsed;
                ToastOverlayView.Visibility = Visibility.Collapsed;

                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // value, so an actual width of 800.5 renders 800 pixels. The capture is rendered
                // at 96 DPI.
                var renderBitmap = new RenderTargetBitmap(Convert.ToInt32(ActualWidth), Convert.ToInt32(ActualHeight), 96, 96, PixelFormats.Pbgra32);
                renderBitmap.Render(this);

                bitmap = ConvertRenderBitmapToBitmapSource(renderBitmap);

                // Restore instruments
                HudView.Visibility = Visibility.Visible;
                GfxControls.Visibility = Visibility.Visible;
                ToastOverlayView.Visibility = Visibility.Visible;
            });

            return bitmap;

            #region Internal

            // Converts the premultiplied Pbgra32 render into straight Bgra32, which has the same
            // byte layout as GDI+ Format32bppArgb, and then copies it into a newly allocated
            // bitmap.
            Bitmap ConvertRenderBitmapToBitmapSource(RenderTargetBitmap source)
            {
                var convertedSource = new FormatConvertedBitmap();
                convertedSource.BeginInit();
                convertedSource.Source = source;
                convertedSource.DestinationFormat = PixelFormats.Bgra32;
                convertedSource.EndInit();

                var bmp = new Bitmap(convertedSource.PixelWidth, convertedSource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                BitmapData data = bmp.LockBits(new Rectangle(System.Drawing.Point.Empty, bmp.Size), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // Int32Rect.Empty copies the whole image. The buffer size and the stride come from
                // the locked GDI+ bitmap, so each source row lands in its own destination row.
                convertedSource.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
                bmp.UnlockBits(data);

                return bmp;
            }

            #endregion
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes the graphics pane view and the callout view, which are owned by this view.
        /// </summary>
        public void Dispose()
        {
            DataContextChanged -= OnDataContextChanged;
            GraphicsPaneView.Dispose();
            CalloutView.Dispose();
        }

        #endregion

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateAutoArrangeRegion();
        }

        private void ColorBar_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateAutoArrangeRegion();
        }

        private void UpdateAutoArrangeRegion()
        {
            // The actual size can be NaN or infinite before layout has settled, and a region built
            // from such values would be meaningless.
            if (ActualWidth.IsNaNOrInfinity() || ActualHeight.IsNaNOrInfinity())
                return;

            NRectangle hudRegion = HudView.QueryAutoArrangeRegion();

            double topLeftY = hudRegion.TopLeft.Y;
            double topLeftX = Math.Max(GfxControls.GetControlsWidth(), hudRegion.TopLeft.X);
            // A HUD region whose largest dimension is not positive counts as empty. The label
            // region then runs to the full height and to the left edge of the color bar.
            double bottomRightY = hudRegion.LargestDimension > 0 ? hudRegion.BottomRight.Y : ActualHeight;
            // Example: with a width of 1000, a color bar 60 wide, controls 120 wide and a HUD
            // region from (100,20) to (900,700), the left edge is max(120,100)=120 and the right
            // edge is min(900,940)=900, which gives the region (120,20) to (900,700).
            double bottomRightX = hudRegion.LargestDimension > 0
                ? Math.Min(hudRegion.BottomRight.X, ActualWidth - ColorBar.ActualWidth) : ActualWidth - ColorBar.ActualWidth;

            var region = new NRectangle();
            region.SetCorners(new NVector2D(topLeftX, topLeftY), new NVector2D(bottomRightX, bottomRightY));

            ViewModel.GraphicsPaneViewModel.SetLabelLayoutRegion(region);
        }
    }
}

/*
 * Maps each SaCursors value to a WPF Cursor. Each one is loaded lazily from an embedded .cur
 * resource and cached in a field. A prompt override can stand in for all of these results.
 * OverrideCursorForPrompting renders prompt text through a named DataTemplate. ToCursor turns that
 * visual into an in-memory .cur file, and the result goes into _overrideCursor. GetCursor then
 * returns it for any requested value until ClearCursorOverride resets the override state. Both
 * methods change that state through the dispatcher and publish OverridePromptChanged only after
 * that work completes. SwapOverrideCursor re-renders the same prompt text with another template.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Prism.Events;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Managers;
using UI.Settings;
using GARSALIA.Logging;
using System.Composition;
using UI.Interfaces;
using UI.BusinessLogic;

namespace UI.WpfCore.Controls
{
    /// <summary>
    /// System.Composition exports one shared instance under both the concrete type and
    /// ICursorManager, so an override set through one reference is seen by every caller that
    /// imports either.
    /// </summary>
    [Export]
    [Export(typeof(ICursorManager))]
    [Shared]
    public class CursorManager : GarsaliaLightVmBase, ICursorManager
    {
        /// <summary>
        /// Used only to write the CDH scaling details while CDH.DebugOn is set.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CursorManager");

        /// <summary>
        /// Each cached field starts null and is filled by its matching property below on first
        /// access; later reads reuse the same Cursor instead of reopening the .cur resource on
        /// every GetCursor call.
        /// </summary>
        private Cursor _arrowCursor;
        private Cursor _arrowAddCursor;
        private Cursor _arrowRemoveCursor;
        private Cursor _arrowToggleCursor;
        private Cursor _arrowCantCursor;
        private Cursor _arrowLinkCursor;

        private Cursor _pickerCursor;
        private Cursor _pickerAddCursor;
        private Cursor _pickerRemoveCursor;
        private Cursor _pickerToggleCursor;

        private Cursor _precisionCursor;
        private Cursor _precisionAddCursor;
        private Cursor _precisionRemoveCursor;
        private Cursor _precisionToggleCursor;

        private Cursor _handOpenCursor;
        private Cursor _handClosedCursor;

        private Cursor _dollyCursor;
        private Cursor _zoomCursor;
        private Cursor _rollCursor;
        private Cursor _orbitCursor;

        private Cursor _polygonalLassoCursor;
        private Cursor _polygonalLassoAddCursor;
        private Cursor _polygonalLassoRemoveCursor;
        private Cursor _polygonalLassoToggleCursor;
        private Cursor _polygonalLassoCloseCursor;

        private Cursor _noCursor;

        /// <summary>
        /// The ?? pattern loads the resource only while the field is still null: the first request
        /// for SaCursors.Arrow reads Resources/Selection.cur, and later requests return the stored
        /// object.
        /// </summary>
        private Cursor ArrowCursor => _arrowCursor ?? (_arrowCursor = GetCursor("Resources/Selection.cur"));
        private Cursor ArrowAddCursor => _arrowAddCursor ?? (_arrowAddCursor = GetCursor("Resources/SelectionPlus.cur"));
        private Cursor ArrowRemoveCursor => _arrowRemoveCursor ?? (_arrowRemoveCursor = GetCursor("Resources/SelectionMinus.cur"));
        private Cursor ArrowToggleCursor => _arrowToggleCursor ?? (_arrowToggleCursor = GetCursor("Resources/SelectionPlusMinus.cur"));
        private Cursor ArrowCantCursor => _arrowCantCursor ?? (_arrowCantCursor = GetCursor("Resources/SelectionCant.cur"));
        private Cursor ArrowLinkCursor => _arrowLinkCursor ?? (_arrowLinkCursor = GetCursor("Resources/SelectionChain.cur"));

        private Cursor PickerCursor => _pickerCursor ?? (_pickerCursor = GetCursor("Resources/Picker.cur"));
        private Cursor PickerAddCursor => _pickerAddCursor ?? (_pickerAddCursor = GetCursor("Resources/PickerPlus.cur"));
        private Cursor PickerRemoveCursor => _pickerRemoveCursor ?? (_pickerRemoveCursor = GetCursor("Resources/PickerMinus.cur"));
        private Cursor PickerToggleCursor => _pickerToggleCursor ?? (_pickerToggleCursor = GetCursor("Resources/PickerPlusMinus.cur"));

        private Cursor PrecisionCursor => _precisionCursor ?? (_precisionCursor = GetCursor("Resources/Precision.cur"));
        private Cursor PrecisionAddCursor => _precisionAddCursor ?? (_precisionAddCursor = GetCursor("Resources/PrecisionPlus.cur"));
        private Cursor PrecisionRemoveCursor => _precisionRemoveCursor ?? (_precisionRemoveCursor = GetCursor("Resources/PrecisionMinus.cur"));
        private Cursor PrecisionToggleCursor => _precisionToggleCursor ?? (_precisionToggleCursor = GetCursor("Resources/PrecisionToggle.cur"));

        private Cursor HandOpenCursor => _handOpenCursor ?? (_handOpenCursor = GetCursor("Resources/HandOpen.cur"));
        private Cursor HandClosedCursor => _handClosedCursor ?? (_handClosedCursor = GetCursor("Resources/HandClosed.cur"));

        private Cursor DollyCursor => _dollyCursor ?? (_dollyCursor = GetCursor("Resources/Dolly.cur"));
        private Cursor ZoomCursor => _zoomCursor ?? (_zoomCursor = GetCursor("Resources/ZoomWindow.cur"));
        private Cursor RollCursor => _rollCursor ?? (_rollCursor = GetCursor("Resources/Roll.cur"));
        private Cursor OrbitCursor => _orbitCursor ?? (_orbitCursor = GetCursor("Resources/Orbit.cur"));

        private Cursor PolygonalLassoCursor => _polygonalLassoCursor ?? (_polygonalLassoCursor = GetCursor("Resources/PolygonalLasso.cur"));
        private Cursor PolygonalLassoAddCursor => _polygonalLassoAddCursor ?? (_polygonalLassoAddCursor = GetCursor("Resources/PolygonalLassoPlus.cur"));
        private Cursor PolygonalLassoRemoveCursor => _polygonalLassoRemoveCursor ?? (_polygonalLassoRemoveCursor = GetCursor("Resources/PolygonalLassoMinus.cur"));
        private Cursor PolygonalLassoToggleCursor => _polygonalLassoToggleCursor ?? (_polygonalLassoToggleCursor = GetCursor("Resources/PolygonalLassoToggle.cur"));
        private Cursor PolygonalLassoCloseCursor => _polygonalLassoCloseCursor ?? (_polygonalLassoCloseCursor = GetCursor("Resources/PolygonalLassoClose.cur"));

        private Cursor NoCursor => _noCursor ?? (_noCursor = GetCursor("Resources/No.cur"));

        public CursorManager()
        {
        }

        /// <summary>
        /// When non-null, this rendered prompt cursor wins over every requested SaCursors value,
        /// including values that would otherwise throw.
        /// </summary>
        private Cursor _overrideCursor;
        /// <summary>
        /// Template key and prompt text of the active override; OverrideCursorForPrompting compares
        /// them to skip re-rendering an identical prompt, and ClearCursorOverride nulls them so the
        /// next call always renders.
        /// </summary>
        private string _currentCursorTemplate;
        private string _currentPromptContent;
        /// <summary>
        /// Hot spot in device-independent units passed to ToCursor, which scales it; null places
        /// the hot spot at the top-left corner.
        /// </summary>
        private Point? _currentHotSpot;
        /// <summary>
        /// Static, so every instance shares one record; ToCursor fills its fields and logs it only
        /// while DebugOn is set.
        /// </summary>
        public static CursorScalingInformation CDH = new CursorScalingInformation();

        /// <summary>
        /// Returns object rather than Cursor; the result is an embedded .cur cursor, the system
        /// SizeAll cursor, or the active prompt override.
        /// </summary>
        public object GetCursor(SaCursors newCursor)
        {
            if (_overrideCursor != null)
            {
                return _overrideCursor;
            }

            // ScriptSelect and None both map to No.cur, Pan and PanFast use the open and closed
            // hand, and DragWorkstation is the only case served by a built-in WPF cursor.
            switch (newCursor)
            {
                case SaCursors.Arrow:
                    return ArrowCursor;
                case SaCursors.ArrowAdd:
                    return ArrowAddCursor;
                case SaCursors.ArrowRemove:
                    return ArrowRemoveCursor;
                case SaCursors.ArrowToggle:
                    return ArrowToggleCursor;
                case SaCursors.ArrowCant:
                    return ArrowCantCursor;
                case SaCursors.ArrowLink:
                    return ArrowLinkCursor;
                case SaCursors.Picker:
                    return PickerCursor;
                case SaCursors.PickerAdd:
                    return PickerAddCursor;
                case SaCursors.PickerRemove:
                    return PickerRemoveCursor;
                case SaCursors.PickerToggle:
                    return PickerToggleCursor;
                case SaCursors.Precision:
                    return PrecisionCursor;
                case SaCursors.PrecisionAdd:
                    return PrecisionAddCursor;
                case SaCursors.PrecisionRemove:
                    return PrecisionRemoveCursor;
                case SaCursors.PrecisionToggle:
                    return PrecisionToggleCursor;
                case SaCursors.PolygonalLasso:
                    return PolygonalLassoCursor;
                case SaCursors.PolygonalLassoAdd:
                    return PolygonalLassoAddCursor;
                case SaCursors.PolygonalLassoRemove:
                    return PolygonalLassoRemoveCursor;
                case SaCursors.PolygonalLassoToggle:
                    return PolygonalLassoToggleCursor;
                case SaCursors.PolygonalLassoAndClose:
                    return PolygonalLassoCloseCursor;
                case SaCursors.Pan:
                    return HandOpenCursor;
                case SaCursors.PanFast:
                    return HandClosedCursor;
                case SaCursors.Zoom:
                    return ZoomCursor;
                case SaCursors.Roll:
                    return RollCursor;
                case SaCursors.Dolly:
                    return DollyCursor;
                case SaCursors.Orbit:
                    return OrbitCursor;
                case SaCursors.ScriptSelect:
                    return NoCursor;
                case SaCursors.None:
                    return NoCursor;
                case SaCursors.DragWorkstation:
                    return Cursors.SizeAll;
                default:
                    // Any value not listed, such as an integer cast outside the enum, throws here
                    // unless an override is active.
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// The duplicate check runs before dispatching, so two calls with the same template and
        /// text render once; a different value in either argument rebuilds the cursor.
        /// </summary>
        public async Task OverrideCursorForPrompting(string dataTemplate, string promptContent)
        {
            if (_currentCursorTemplate == dataTemplate && promptContent == _currentPromptContent)
            {
                return;
            }
            // FindResource, the ContentPresenter and the bitmap rendering in ToCursor run on the
            // dispatcher, and the fields are assigned there before the await completes.
            await Injector.GetInstance<IDispatcher>().BeginInvoke(() =>
            {
                _currentCursorTemplate = dataTemplate;
                _currentPromptContent = promptContent;
                // FindResource throws when the key is not found; a resource that is not a
                // DataTemplate yields a null template, and the text is then shown with default
                // content presentation.
                ContentPresenter contentPresenter = new ContentPresenter
                {
                    ContentTemplate = Application.Current.FindResource(dataTemplate) as DataTemplate,
                    Content = promptContent
                };
                _overrideCursor = ToCursor(contentPresenter, _currentHotSpot);
            }
            );
            // Published only after the dispatcher work finishes, so subscribers that call
            // GetCursor in response already see the new override.
            Aggregator.GetEvent<OverridePromptChanged>().Publish(null);
        }
        /// <summary>
        /// Declared async void, so callers cannot await it; they learn that it has completed
        /// through OverridePromptChanged.
        /// </summary>
        public async void ClearCursorOverride()
        {
            // All four fields are reset together, so GetCursor falls back to the mapped cursors
            // and the next OverrideCursorForPrompting call is not skipped as a duplicate.
            await Injector.GetInstance<IDispatcher>().BeginInvoke(() =>
            {
                _overrideCursor = null;
                _currentCursorTemplate = null;
                _currentPromptContent = null;
                _currentHotSpot = null;
            }
            );
            Aggregator.GetEvent<OverridePromptChanged>().Publish(null);
        }

        /// <summary>
        /// Keeps the current prompt text but renders it with another template. If no override is
        /// active it does nothing. Unlike OverrideCursorForPrompting, it neither uses the
        /// dispatcher nor publishes OverridePromptChanged, and it records the new template in
        /// _currentCursorTemplate.
        /// </summary>
        public async Task SwapOverrideCursor(string dataTemplate)
        {
            // Without an active override there is nothing to re-render, so the new template is not
            // recorded either.
            if (_overrideCursor != null)
            {
                ContentPresenter contentPresenter = new ContentPresenter
                {
                    ContentTemplate = Application.Current.FindResource(dataTemplate) as DataTemplate,
                    Content = _currentPromptContent
                };

                // Reusing _currentHotSpot keeps the hot spot where the previous render placed it.
                this._overrideCursor = ToCursor(contentPresenter, _currentHotSpot);
                _currentCursorTemplate = dataTemplate;
            }
        }


        /// <summary>
        /// Reads a resource compiled into the application by relative URI; the true argument asks
        /// WPF to scale the cursor with the display DPI, which ToCursor omits because it scales the
        /// pixels itself.
        /// </summary>
        private static Cursor GetCursor(string source)
        {
            return new Cursor(Application.GetResourceStream(new Uri(source, UriKind.Relative)).Stream, true);
        }

        //
        // code for converting an arbitrary FrameworkElement (e.g. UserControl) into a .cur file so that it can be
        // used as a custom cursor.
        //
        private static Cursor ToCursor(
            UIElement control,
            Point? hotSpot = null)
        {
            //
            // default to top-left
            //
            hotSpot = hotSpot ?? new Point(0, 0);

            // backing receives the PNG encoding of the rendered control, and those bytes are later
            // appended after the .cur headers written to output.
            using (MemoryStream backing = new MemoryStream())
            {
                // 
                // define the cursor
                // 

                control.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // Measuring with unbounded space yields the control's natural size, which becomes
                // both the arrange rectangle and the basis for the bitmap size.
                Rect renderRect = new Rect(0, 0, control.DesiredSize.Width, control.DesiredSize.Height);

                // With a factor of 1.25 the bitmap DPI becomes 120, so one device-independent unit
                // covers 1.25 physical pixels and the drawing keeps its on-screen size.
                var scaleFactor = ApplicationRuntimeState.Instance.DisplayScaleFactor;
                
                double dpiBacking = 96.0*scaleFactor;

                // Example: a DesiredSize of 40 by 24 at factor 1.25 gives 50 by 30 pixels; the
                // (int) casts below drop fractions, so a width of 40.5 gives 50.625 and a
                // 50-pixel-wide bitmap.
                double cursorPixelWidth    = control.DesiredSize.Width * scaleFactor;
                double cursorPixelHeight   = control.DesiredSize.Height * scaleFactor;
                
                // The hot spot is scaled the same way, so (4, 2) becomes (5, 2.5); the header
                // later stores whole bytes, giving 5 and 2.
                hotSpot = new Point(hotSpot.Value.X*scaleFactor, hotSpot.Value.Y*scaleFactor);

                RenderTargetBitmap rtb = new RenderTargetBitmap(
                    pixelWidth: (int)cursorPixelWidth,
                    pixelHeight:(int)cursorPixelHeight,
                    dpiX:       dpiBacking,
                    dpiY:       dpiBacking,
                    pixelFormat:PixelFormats.Pbgra32);


                // render control content
                control.Arrange(renderRect);
                // Render draws the element at its arranged layout, so Arrange with the measured
                // rectangle has to run first.
                rtb.Render(control);
                
                // The frame is stored as PNG, which a .cur directory entry may hold in place of a
                // bitmap; this keeps the alpha channel of the Pbgra32 render.
                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                pngEncoder.Frames.Add(BitmapFrame.Create(rtb));
                pngEncoder.Save(backing);

                // The logged values set logical size, computed pixel size, bitmap pixel size and
                // the bitmap's DPI-independent size side by side, so scaling can be compared.
                if (CDH.DebugOn)
                {
                    CDH.DesiredHeight   = control.DesiredSize.Height.ToString();
                    CDH.DesiredWidth    = control.DesiredSize.Width.ToString();
                    CDH.Dpi             = dpiBacking.ToString();
                    CDH.ComputedHeight  = cursorPixelHeight.ToString();
                    CDH.ComputedWidth   = cursorPixelWidth.ToString();
                    CDH.ImagePixelHeight= rtb.PixelHeight.ToString();
                    CDH.ImagePixelWidth = rtb.PixelWidth.ToString();
                    CDH.ImageIndependantHeight = rtb.Height.ToString();
                    CDH.ImageIndependantWidth = rtb.Width.ToString();

                    logger.Debug(CDH.ToString());
                }


                // The output is a 6-byte file header, one 16-byte directory entry, then the PNG
                // bytes; the image size is written little-endian, so a 1234-byte PNG (0x04D2) is
                // stored as D2 04 00 00.
                using (MemoryStream output = new MemoryStream())
                {
                    //
                    // define .cur format... header...
                    //

                    //
                    // res: reserved
                    //
                    output.Write(new byte[] { 0x00, 0x00 }, 0, 2);

                    //
                    // res: image type (2 = CURSOR)
                    //
                    output.Write(new byte[] { 0x02, 0x00 }, 0, 2);

                    //
                    // cur: number of cursors (we're only defining one)
                    //
                    output.Write(new byte[] { 0x01, 0x00 }, 0, 2);
                    
                    //
                    // blk: width
                    //
                    output.Write(new byte[] { (byte)cursorPixelWidth }, 0, 1);

                    //
                    // blk: height
                    //
                    output.Write(new byte[] { (byte)cursorPixelHeight }, 0, 1);

                    //
                    // blk: number of colors, 0 if >= 8bpp
                    //
                    output.Write(new byte[] { 0x00 }, 0, 1);

                    //
                    // res: reserved
                    //
                    output.Write(new byte[] { 0x00 }, 0, 1);

                    //
                    // cur: hotspot x
                    //
                    output.Write(new byte[] { (byte)hotSpot.Value.X, 0x00 }, 0, 2);

                    //
                    // cur: hotspot y
                    //
                    output.Write(new byte[] { (byte)hotSpot.Value.Y, 0x00 }, 0, 2);

                    //
                    // blk: size of image data (the memorystream)
                    //
                    output.Write(new byte[]
                    {
                        (byte)((backing.Length & 0x000000FF)),
                        (byte)((backing.Length & 0x0000FF00) >> 8),
                        (byte)((backing.Length & 0x00FF0000) >> 16),
                        (byte)((backing.Length & unchecked((int)0xFF000000)) >> 24)
                    }, 0, 4);

                    //
                    // cur: offset of image in file (22 bytes = ico header(6) + single image header(16))
                    //
                    output.Write(new byte[] { 0x16, 0x00, 0x00, 0x00 }, 0, 4);

                    //
                    // seek to the beginning of our backing memory
                    //
                    backing.Seek(0, SeekOrigin.Begin);

                    //
                    // write image data
                    // 
                    backing.CopyTo(output);

                    //
                    // seek to beginning of output data so it can be used once this function returns 
                    //
                    output.Seek(0, SeekOrigin.Begin);

                    // The Cursor is constructed from output before the using blocks dispose either
                    // stream.
                    return new Cursor(output);
                }
            }
        }
    }
}

/*
 * Hosts a HOOPS canvas inside a WPF Image. The image shows the canvas's ImageSource, and one HOOPS
 * view is attached to that canvas as its layout. The control does not drive HOOPS tools itself. It
 * turns WPF size, mouse and file-drop input into its own event-args and raises the public handler
 * fields. Callers then feed sizes back through HandleSizeChange and mouse data through
 * BuildMouseEvent. Active is set on Loaded and cleared on Unloaded, and it gates all input
 * handling. Resize notifications after load start only once ForceInitializeSurface has been
 * called.
 */
using HPS;
using GARSALIA.Logging;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using MouseWheelEventArgs = System.Windows.Input.MouseWheelEventArgs;
using DragEventArgs = System.Windows.DragEventArgs;
using DataFormats = System.Windows.DataFormats;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    public class SprocketsWPFControl : System.Windows.Controls.Image, IDisposable
    {
        #region Logging
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SprocketsWPFControl");
        #endregion

        // Canvas stuff
        private NRKD3DImageCanvas m_canvas = null;
        /// <summary>
        /// Exposes the canvas as its HPS base type. BuildMouseEvent reads the window key from it to
        /// convert coordinates.
        /// </summary>
        public HPS.Canvas Canvas => m_canvas;

        // events fired off to user to allow custom
        // tool processing and UI response
        public EventHandler<MyFileDropEventArgs> FilesDropped;
        /// <summary>
        /// These handlers are raised synchronously on the UI thread from the Loaded, SizeChanged,
        /// mouse and drop overrides. A null field just means no notification is sent.
        /// </summary>
        public EventHandler<MyWindowSizeChangedEventArgs> WindowSizeChanged;
        public EventHandler<MyMouseEventArgs> MouseEvent;
        public EventHandler<MyUpdateRequestEventArgs> UpdateRequestEvent;

        // states
        public Boolean Active { get; set; } = default;
        private object m_updateLockObj;

        /// <summary>
        /// The canvas is built before Source is assigned, because the image shows the canvas's
        /// ImageSource. The view is attached only after the canvas exists.
        /// </summary>
        public SprocketsWPFControl(string canvasName, OffScreenWindowOptionsKit owok, int width, int height, object updateLockObj)
        {
            m_updateLockObj = updateLockObj;

            // WPF control event setup
            this.Loaded += (s, e) => 
            { 
                this.Active = true;
                if (this.WindowSizeChanged != null)
                {
                    // Adding 0.5 and casting rounds the actual size to whole pixels. For example,
                    // a width of 799.6 gives 800.1, which becomes 800, while 799.4 becomes 799.
                    var wsce = new MyWindowSizeChangedEventArgs()
                    {
                        NewWidth = (uint)(ActualWidth + 0.5),
                        NewHeight = (uint)(ActualHeight + 0.5)
                    };

                    this.WindowSizeChanged(this, wsce);
                }
            };
            // Once Active is false, every input override, SizeChanged and HandleSizeChange return
            // early. The one exception is OnMouseUp, which still releases capture.
            this.Unloaded += (s, e) => { this.Active = false; };
            // canvas setup
            m_canvas = new NRKD3DImageCanvas(owok, canvasName, width, height, updateLockObj);
            logger.Trace("initialized using custom GARSALIA D3D image canvas");

            // WPF Image setup
            this.Source = m_canvas.ImageSource;
            this.Stretch = System.Windows.Media.Stretch.Fill;
            this.AllowDrop = true;

            // attach view to canvas
            HPS.View v = HPS.Factory.CreateView(canvasName);
            // The view is created under the canvas name and becomes the canvas layout, so all
            // rendering goes through this single view.
            Canvas.AttachViewAsLayout(v);
        }

        /// <summary>
        /// Calls two non-public canvas methods through reflection. If a method is not found, the ?.
        /// skips the call and nothing happens. SizeChanged is hooked only here, so later WPF
        /// resizes are not reported until this runs. The invalidation comes after the hook, so the
        /// first size handling reaches the subscriber.
        /// </summary>
        public void ForceInitializeSurface()
        {
            // call this.InitializeSurface, which is a protected method in d3d image canvas
            m_canvas.GetType().GetMethod("InitializeSurface", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                              ?.Invoke(m_canvas, null);

            // set up additional event to catch resize
            this.SizeChanged += SprocketsWPFControl_SizeChanged;

            // force invalidation of the D3D Image to trigger the initial size handling
            m_canvas.GetType().GetMethod("InvalidateD3DImage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                              ?.Invoke(m_canvas, null);
        }

        /// <summary>
        /// On the dispatcher thread the canvas is disposed right away. From any other thread the
        /// disposal is only queued, so this method returns before the canvas is released.
        /// </summary>
        public void Dispose()
        {
            if (this.Dispatcher.CheckAccess())
            {
                m_canvas.Dispose();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() => 
                { 
                    m_canvas.Dispose();
                }));
            }
        }

        #region Overrides
        #region Resize handling
        private void SprocketsWPFControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizes that arrive before Loaded or after Unloaded are dropped.
            if (!this.Active) return;

            // we need to wrap this up into something we can pass across threads
            if (this.WindowSizeChanged != null)
            {
                var wsce = new MyWindowSizeChangedEventArgs()
                {
                    NewWidth = (uint)(e.NewSize.Width + 0.5),
                    NewHeight = (uint)(e.NewSize.Height + 0.5)
                };
                this.WindowSizeChanged(this, wsce);
            }
        }

        /// <summary>
        /// Applies a new pixel size to the HOOPS offscreen window. Because both values are
        /// unsigned, the &lt;= 0 tests reject only a zero width or height.
        /// </summary>
        public void HandleSizeChange(uint newWidth, uint newHeight)
        {
            if (!this.Active || (newWidth <= 0 || newHeight <= 0)) return;

            // HOOPS API calls always need to be on STA
            Action action = () =>
            {
                // Wraps the canvas window key as an offscreen window key so its size can be set.
                // The update and Wait that follow block until HOOPS has taken the new size.
                var window = new OffScreenWindowKey(m_canvas.GetWindowKey());
                window.GetWindowOptionsControl().SetSize(newWidth, newHeight);
                // HOOPS: need to perform an update on the canvas to get it to request a render with the new size
                m_canvas.UpdateWithNotifier().Wait();
            };

            // early out if already on the same thread
            if (this.Dispatcher.Thread == Thread.CurrentThread)
            {
                // On the dispatcher thread the resize and its blocking update finish before this
                // method returns.
                action();
            }
            else
            {
                // From another thread the resize is only queued. The caller returns at once, and
                // the work runs later on the dispatcher.
                this.Dispatcher.BeginInvoke(action);
            }
        }
        #endregion

        #region Mouse handling
        /// <summary>
        /// Builds the HOOPS modifier set from the global keyboard state at the moment of the call.
        /// Shift, Control and Alt are mapped, and other WPF modifiers are ignored.
        /// </summary>
        private static HPS.ModifierKeys MapModifierKeys() // WPF -> HOOPS
        {
            HPS.ModifierKeys modifierKeys = new HPS.ModifierKeys();
            //check against 'Keyboard.Modifiers' rather than e.KeyboardDevice.Modifiers to
            //cover case where we received a mouse move event without a key event trigger
            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
            {
                modifierKeys.Shift(true);
            }

            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control)
            {
                modifierKeys.Control(true);
            }

            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) == System.Windows.Input.ModifierKeys.Alt)
            {
                modifierKeys.Alt(true);
            }
            return modifierKeys;
        }

        /// <summary>
        /// The Active check comes before CaptureMouse, so an inactive control never takes mouse
        /// capture.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (!Active) return;
            base.OnMouseDown(e);
            // enable mouse tracking outside of the winows boundaries
            CaptureMouse();

            System.Windows.Point p = e.GetPosition(this);
            if (this.MouseEvent != null)
            {
                var mea = new MyMouseEventArgs()
                {
                    EventArgs = e,
                    ModifierKeys = MapModifierKeys(),
                    EventLoc = p,
                    Action = HPS.MouseEvent.Action.ButtonDown
                };

                this.MouseEvent(this, mea);
            }
        }

        /// <summary>
        /// Capture is released before the Active check. This way a capture taken while active is
        /// freed even if the control went inactive before the button came up.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // disable mouse tracking outside of the window boundaries
            ReleaseMouseCapture();

            base.OnMouseUp(e);
            if (!Active) return;
            System.Windows.Point p = e.GetPosition(this);
            if (this.MouseEvent != null)
            {
                var mea = new MyMouseEventArgs()
                {
                    EventArgs = e,
                    ModifierKeys = MapModifierKeys(),
                    EventLoc = p,
                    Action = HPS.MouseEvent.Action.ButtonUp
                };

                this.MouseEvent(this, mea);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!Active) return;
            base.OnMouseMove(e);
            System.Windows.Point p = e.GetPosition(this);
            if (this.MouseEvent != null)
            {
                var mea = new MyMouseEventArgs()
                {
                    EventArgs = e,
                    ModifierKeys = MapModifierKeys(),
                    EventLoc = p,
                    Action = HPS.MouseEvent.Action.Move,
                };
                this.MouseEvent(this, mea);
            }
        }

        /// <summary>
        /// The reported location is relative to this control, so after leaving it can fall outside
        /// the control's bounds.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (!Active) return;
            base.OnMouseLeave(e);
            System.Windows.Point p = e.GetPosition(this);
            if (this.MouseEvent != null)
            {
                var mea = new MyMouseEventArgs()
                {
                    EventArgs = e,
                    ModifierKeys = MapModifierKeys(),
                    EventLoc = p,
                    Action = HPS.MouseEvent.Action.Leave
                };

                this.MouseEvent(this, mea);
            }
        }

        /// <summary>
        /// The wheel delta is not copied here. BuildMouseEvent reads it from EventArgs when that is
        /// a MouseWheelEventArgs.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (!Active) return;
            base.OnMouseWheel(e);

            System.Windows.Point p = e.GetPosition(this);
            if (this.MouseEvent != null)
            {
                var mea = new MyMouseEventArgs()
                {
                    EventArgs = e,
                    ModifierKeys = MapModifierKeys(),
                    EventLoc = p,
                    Action = HPS.MouseEvent.Action.Scroll,
                };

                this.MouseEvent(this, mea);
            }
        }

        /// <summary>
        /// Converts the data carried by MyMouseEventArgs into a HOOPS MouseEvent, and returns null
        /// while inactive. The wheel delta stays 0 unless the args are wheel args. Buttons are set
        /// only from the changed button of a button event, so move and leave events carry none.
        /// </summary>
        public HPS.MouseEvent BuildMouseEvent(MouseEventArgs e, HPS.ModifierKeys modifierKeys, System.Windows.Point loc, HPS.MouseEvent.Action action)
        {
            if (!Active) return null;
            float wheelDelta = 0;
            if (e is MouseWheelEventArgs mwea)
                wheelDelta = mwea.Delta;

            // the argument loc declared as Point refers to any control,
            // however, e.GetPosition (assigned to loc) is relative to the
            // calling control. because the event router returns a meaningless
            // result in the bubbling phase, we need to handle conversion here.
            WindowKey window = Canvas.GetWindowKey();
            // The location is truncated to whole pixels, so 123.7 by 45.2 becomes 123 by 45, with
            // z at 0.
            HPS.Point p = new HPS.Point((float)((int)loc.X), (float)((int)loc.Y), 0);
            // The point is converted in place from screen space to the window's normalized space,
            // and that result is what HOOPS receives as the window point.
            window.ConvertCoordinate(Coordinate.Space.Screen, p, Coordinate.Space.Normalized, out p);
            WindowPoint hoopsLoc = new WindowPoint(p.x, p.y, p.z);

            HPS.MouseButtons buttons = new MouseButtons();
            if (e is MouseButtonEventArgs mbea)
            {
                switch (mbea.ChangedButton)
                {
                    case MouseButton.Left:
                        buttons.Left(true);
                        break;

                    case MouseButton.Right:
                        buttons.Right(true);
                        break;

                    case MouseButton.Middle:
                        buttons.Middle(true);
                        break;

                    case MouseButton.XButton1:
                        buttons.X1(true);
                        break;

                    case MouseButton.XButton2:
                        buttons.X2(true);
                        break;

                    default:    // no buttons
                        break;
                }
            }

            // Scroll events are built with the wheel delta and no buttons. Every other action uses
            // the button set.
            if (action == HPS.MouseEvent.Action.Scroll)
            {
                return new HPS.MouseEvent(action, wheelDelta, hoopsLoc, modifierKeys);
            }
            else
            {
                return new HPS.MouseEvent(action, hoopsLoc, buttons, modifierKeys);
            }
        }

        #endregion

        #region Drag/drop handling
        /// <summary>
        /// When file names are present, all drop effects are offered. Otherwise the effects are
        /// left as WPF set them.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            if (!Active) return;
            base.OnDragEnter(e);
            //check if data object contains filenames
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.All;
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            if (!Active) return;
            base.OnDrop(e);

            // If the data has no file list, GetData returns null and the handlers get null Files.
            var filenames = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);

            if (this.FilesDropped != null)
            {
                var ffdea = new MyFileDropEventArgs()
                {
                    Files = filenames
                };
                this.FilesDropped(this, ffdea);
            }
        }
        #endregion      // drag/drop

        #endregion      // overrides
    }
}

using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using HPS;
using GARSALIA.Logging;
using Vector = HPS.Vector;

namespace GARSALIA.Graphics.HOOPSVisualize
{
	/// <summary>
	/// Provides an interface for rendering the output of an offscreen window to a WPF D3DImage
	/// when utilizing the DirectX driver.
	/// 
	/// UNMANAGED WARNING: This class dynamically accesses Direct3D runtime libraries
	/// and also directly accesses and influences the internal state of HPS in the operating
	/// system's memory. 
	/// 
	/// When using this class...
	/// 
	/// - Avoid using the canvas with any other rendering mode than DirectX
	/// - Avoid using Direct3D.NET in the application directly
	/// - Do not use by changing the window key driver away from DirectX
	/// - Do forward all window operations (selection, left mouse zoom, etc) to the underlying window key
	/// - Do forward mouse events to the underlying window key if using the mouse to rotate
	/// 
	/// This class provides extensible support for unmanaged DirectX rendering using WPF and HOOPS.
	/// This class was adapted from this document: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dnwpfdx/html/wpfdxhowto_official_.asp
	/// </summary>
	public class NRKD3DImageCanvas : Canvas
	{
		/// <summary>
		/// Captures the rendered surface handle when a picture is finished.
		/// </summary>
		private class FinishPictureHandler : DriverEventHandler
		{
			/// <summary>
			/// Runs on the render side; the handle is read later from the dispatcher thread.
			/// </summary>
			override public void Handle(DriverEvent in_event)
			{
				surface = in_event.GetSurface(0);
			}

			public IntPtr surface;
		}

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void Canvas_Update_Delegate(IntPtr in_source_thread_id);

		private bool _surfaceInitialized;

		/// <summary>
		/// The D3DImage must only be touched on its own dispatcher thread, so most work here is
		/// marshalled to it.
		/// </summary>
		private System.Windows.Interop.D3DImage _d3dImage = new System.Windows.Interop.D3DImage();
		private IntPtr _surface = IntPtr.Zero;
		private readonly object _syncObject = new object();

		private DispatcherTimer _sizeTimer;
		private OffScreenWindowKey _windowKey;

		/// <summary>
		/// Kept in a field so the delegate given to native code is not collected while native code
		/// can still call it.
		/// </summary>
		private Canvas_Update_Delegate _onCanvasUpdate;

		private FinishPictureHandler _finishPictureHandler = new FinishPictureHandler();

		private bool _requestSizeChange;
		private uint _requestedWidth;
		private uint _requestedHeight;
		private bool _firstSizeChange = true;
		private bool _disposed;

		public NRKD3DImageCanvas(
			OffScreenWindowOptionsKit in_options,
			string in_name,
			int in_width = 800,
			int in_height = 800, object updateLockObj=null)
		{
			_updateLockObj = updateLockObj;

			try
			{
				Init(in_options, in_name, (uint)in_width, (uint)in_height);
			}
			catch
			{
				// Releases partly built resources before rethrowing the construction failure.
				this.Dispose();
				throw;
			}
		}

		public override void Dispose()
		{
			// Detaching the back buffer must run on the image's dispatcher; Wait blocks, so
			// calling this on that thread could deadlock.
			_d3dImage.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (_disposed) return;

				lock (_syncObject)
				{
					_d3dImage.Lock();
					_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
					_d3dImage.Unlock();
				}
			})).Wait();

			// Set after detaching so callbacks still queued see the flag and return early.
			_disposed = true;
			_surface = IntPtr.Zero;
			if (_sizeTimer != null)
				_sizeTimer.Stop();
			base.Dispose();
		}



		[System.Runtime.InteropServices.DllImport("hps_core", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint = "HPS_Driver_Set_D3DImage_Bit")]
		private static extern void HPS_Driver_Set_D3DImage_Bit(System.Runtime.InteropServices.HandleRef key);
		[System.Runtime.InteropServices.DllImport("hps_sprk", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint = "Create_D3D_Canvas")]
		private static extern System.IntPtr Create_D3D_Canvas(System.Runtime.InteropServices.HandleRef canvas, System.Runtime.InteropServices.HandleRef windowKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string canvasName, Canvas_Update_Delegate callback);


		/// <summary>
		/// Reads the native handle through a non-public static method by reflection; if it is
		/// absent an empty HandleRef is returned.
		/// </summary>
		private System.Runtime.InteropServices.HandleRef NRKHPSObjectgetCPtr(HPS.Object obj, bool takeCMemoryOwn = false)
		{
			System.Runtime.InteropServices.HandleRef ret = new System.Runtime.InteropServices.HandleRef();
			System.Reflection.MethodInfo getCPtrMethod = typeof(HPS.Object).GetMethod("getCPtr", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			if (getCPtrMethod != null)
			{
				ret = (System.Runtime.InteropServices.HandleRef)getCPtrMethod.Invoke(null, new object[] { obj, takeCMemoryOwn });
			}
			return ret;
		}

		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("NRKD3DImageCanvas");

		public ImageSource ImageSource
		{
			get
			{
				return _d3dImage;
			}
		}

		private void Init(OffScreenWindowOptionsKit options, string canvasName, uint width, uint height)
		{
			HPS.Window.Driver driverType;
			if (options.ShowDriver(out driverType))
			{
				if (driverType == HPS.Window.Driver.Auto)
				{
					// Auto is turned into an explicit Direct3D choice because the surface format
					// below needs it.
					if (!HPS.Database.IsDriverAvailable(HPS.Window.Driver.Direct3D))
					{
						throw new InvalidOperationException("D3DImageCanvas requires the DirectX11 driver to function.");
					}

					options.SetDriver(HPS.Window.Driver.Direct3D);
				}
				else if (driverType != HPS.Window.Driver.Direct3D)
				{
					throw new HPS.InvalidSpecificationException(
						"Invalid driver specification, D3DImageCanvas must be used with the DirectX11 driver.");
				}
			}
			else
			{
				if (!HPS.Database.IsDriverAvailable(HPS.Window.Driver.Direct3D))
				{
					throw new InvalidOperationException("D3DImageCanvas requires the DirectX11 driver to function.");
				}

				options.SetDriver(HPS.Window.Driver.Direct3D);
			}

			// The surface must stay in video memory and be a Direct3D 9 surface, the only type
			// D3DImage accepts here.
			options.SetHardwareResident(true);
			options.SetNativeFormat(HPS.Window.ImageFormat.IDirect3DSurface9);


			_windowKey = HPS.Database.CreateOffScreenWindow(width, height, options);

			// Finished frames report their surface to the handler, which is how a new surface is
			// detected.
			_windowKey.SetDriverEventHandler(_finishPictureHandler, HPS.Object.ClassID<HPS.FinishPictureEvent>());
			HPS_Driver_Set_D3DImage_Bit(NRKHPSObjectgetCPtr(_windowKey));

			_onCanvasUpdate = OnCanvasUpdate;
			Create_D3D_Canvas(NRKHPSObjectgetCPtr(this),
				NRKHPSObjectgetCPtr(_windowKey),
				canvasName,
				_onCanvasUpdate);

			_d3dImage.IsFrontBufferAvailableChanged += OnIsFrontBufferAvailableChanged;

			// Resizes are batched by a 200 ms timer so continuous dragging does not resize the
			// native window on every event.
			_sizeTimer = new DispatcherTimer(DispatcherPriority.Render, _d3dImage.Dispatcher);
			_sizeTimer.Tick += OnSizeTimerTick;
			_sizeTimer.Interval = TimeSpan.FromMilliseconds(200);
			_sizeTimer.Start();
		}

		private void OnIsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (_disposed) return;

			/// Kick an update since the driver now has a valid frame buffer, assert that
			/// this is handled in the event so we don't have to guard later.
			if ((bool)e.NewValue)
			{
				this.CheckForSurfaceChange();
				this.InitializeSurface();
				this.InvalidateD3DImage();
			}
			else
			{
				// When the device is lost the old surface is dropped, so the back buffer is
				// cleared until a new frame arrives.
				_finishPictureHandler.surface = IntPtr.Zero;
				this.CheckForSurfaceChange();
				this.InitializeSurface();

				///This is to ensure the hidden surface gets an update to refresh the backbuffer.
				System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(1000));
				base.Update(HPS.Window.UpdateType.Force);
			}
		}

		private DispatcherOperation pendingUpdate = null;
		private object _updateLockObj = null;
		private bool CheckForSurfaceChange()
		{
			if (_finishPictureHandler.surface != _surface)
			{
				_surface = _finishPictureHandler.surface;
				return true;
			}

			return false;
		}

		private void OnSizeTimerTick(object sender, EventArgs e)
		{
			if (_disposed) return;
			if (_requestSizeChange)
				OnRespondToSizeTimer();
		}

		private void OnRespondToSizeTimer()
		{
			if (_disposed) return;

			if (_requestSizeChange)
			{
				_requestSizeChange = false;
				_windowKey.GetWindowOptionsControl().SetSize(_requestedWidth, _requestedHeight);
				// Blocks until the resized frame renders, so the next surface is ready before the
				// timer fires again.
				base.UpdateWithNotifier().Wait();
			}
		}

		private void InvalidateD3DImage()
		{
			if (_surfaceInitialized == false)
				return;

			// The whole image is marked dirty; partial updates are not tracked.
			Int32Rect rect = new Int32Rect(0, 0, _d3dImage.PixelWidth, _d3dImage.PixelHeight);

			try
			{
				_d3dImage.Lock();
				_d3dImage.AddDirtyRect(rect);
			}
			catch (Exception ex)
			{
				logger.Error("Exception in InvalidateD3DImage, " + ex.Message, ex);
				throw;
			}
			finally
			{
				_d3dImage.Unlock();
			}
		}

		/// <summary>
		/// Called whenever the canvas updates in HOOPS. Handles the invalidation of the D3DImage
		/// that causes the WPF framework to update the backbuffer.
		/// </summary>
		private void OnCanvasUpdate(IntPtr in_updating_thread)
		{
			// Runs on the dispatcher; the sync lock keeps it from racing Dispose over the back
			// buffer.
			Action beginInvoke = delegate
			{
				if (_disposed) return;

				lock (_syncObject)
				{
					if (this.CheckForSurfaceChange())
						this.InitializeSurface();

					this.InvalidateD3DImage();

					this.pendingUpdate = null;
				}
			};

			// On the UI thread a queued update is aborted and the work done at once; from other
			// threads it is queued at Render priority.
			if (this._d3dImage.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
			{
				if (this.pendingUpdate != null)
					this.pendingUpdate.Abort();

				beginInvoke();
			}
			else
				this.pendingUpdate = this._d3dImage.Dispatcher.BeginInvoke(beginInvoke, DispatcherPriority.Render);
		}

		public virtual void OnSizeChanged(object sender, Size in_new_size, bool in_do_resize)
		{
			uint width = (uint)in_new_size.Width;
			uint height = (uint)in_new_size.Height;

			// Zero sizes are ignored; a negative double cast to uint does not become zero, so this
			// only filters zero.
			if (width <= 0 || height <= 0)
				return;

			_requestedWidth = width;
			_requestedHeight = height;

			if (in_do_resize)
				_requestSizeChange = true;

			// The first size is applied at once so the initial frame does not wait for the timer.
			if (_firstSizeChange)
			{
				OnRespondToSizeTimer();
				_firstSizeChange = false;
			}
		}

		/// <summary>
		/// Lock the back buffer and call setbackbuffer with a new surface handle (native).
		/// </summary>
		private void InitializeSurface()
		{
			// Marked uninitialized first so a failure below leaves invalidation disabled.
			_surfaceInitialized = false;

			///The back buffer is cleared before the new surface is set.
			try
			{
				_d3dImage.Lock();
				_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
			}
			catch (Exception ex)
			{
				logger.Error("Exception in InitializeSurface (clear), " + ex.Message, ex);
				throw;
			}
			finally
			{
				_d3dImage.Unlock();
			}

			// With no surface the back buffer stays cleared and nothing is bound.
			if (_surface == IntPtr.Zero)
				return;

			try
			{
				_d3dImage.Lock();
				// The last argument allows binding while the front buffer is unavailable.
				_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, _surface, !_d3dImage.IsFrontBufferAvailable);
				_surfaceInitialized = true;
			}
			catch (Exception ex)
			{
				logger.Error("Exception in InitializeSurface (set), " + ex.Message, ex);
				throw;
			}
			finally
			{
				_d3dImage.Unlock();
			}

		}


	}
}

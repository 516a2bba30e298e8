/*
 * Declares the Win32 and Shell interop this folder uses: the structures, message and command
 * constants, and P/Invoke entry points for window placement, monitor bounds, app bar queries and
 * process or monitor DPI. The structures are laid out in their native order so they can be passed
 * straight to the imported functions. Callers fill in any size field first, then pass the
 * structure to the matching call.
 */
namespace UI.WpfCore.WindowSupport;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// General Native methods.
/// </summary>
internal class NativeMethods
{
	/// <summary>
	/// A class rather than a struct, so GetMonitorInfo takes it as a pointer without needing ref.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public class MONITORINFO
	{
		/// <summary>
		/// Preset to the marshaled size of this class because GetMonitorInfo checks cbSize before
		/// it fills the structure; don't overwrite it before the call.
		/// </summary>
		public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

		/// <summary>
		/// rcMonitor is the whole monitor area; rcWork below is the same area minus the taskbar and
		/// app bars.
		/// </summary>
		public RECT rcMonitor;

		public RECT rcWork;

		public int dwFlags;
	}

	public struct POINT
	{
		public int x;

		public int y;

		public POINT(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct APPBARDATA
	{
		/// <summary>
		/// Not preset: set it to the marshaled size of APPBARDATA before calling SHAppBarMessage.
		/// </summary>
		public int cbSize;

		public IntPtr hWnd;

		public int uCallbackMessage;

		public int uEdge;

		public RECT rc;

		public bool lParam;
	}

	/// <summary>
	/// Filled by the system for WM_GETMINMAXINFO; ptMaxSize and ptMaxPosition set the size and
	/// position of a maximized window.
	/// </summary>
	public struct MINMAXINFO
	{
		public POINT ptReserved;

		public POINT ptMaxSize;

		public POINT ptMaxPosition;

		public POINT ptMinTrackSize;

		public POINT ptMaxTrackSize;
	}

	internal struct RECT
	{
		public int left;

		public int top;

		public int right;

		public int bottom;
	}

	public struct WINDOWPLACEMENT
	{
		/// <summary>
		/// Must hold the size of this struct before GetWindowPlacement is called.
		/// </summary>
		public int length;

		public int flags;

		public int showCmd;

		public POINT ptMinPosition;

		public POINT ptMaxPosition;

		public RECT rcNormalPosition;

		public RECT rcDevice;
	}

	public const int S_OK = 0;

	public const int WM_DPICHANGED = 0x2E0;

	public const int WM_NCACTIVATE = 0x86;

	public const int MONITOR_DEFAULTTONEAREST = 2;

	public const int WM_GETMINMAXINFO = 0x24;

	public const int WM_SYSCOMMAND = 274;

	public const int WM_WINDOWPOSCHANGING = 0x46;

	public const int WM_WINDOWPOSCHANGED = 0x47;

	/// <summary>
	/// WM_SYSCOMMAND commands (wParam with the four low bits masked off).
	/// </summary>
	public const int SC_MOVE = 0xF010;

	public const int SC_MINIMIZE = 0xF020;

	public const int SC_MAXIMIZE = 0xF030;

	public const int SC_RESTORE = 0xF120;

	/// <summary>
	/// WINDOWPLACEMENT.showCmd of a maximized window.
	/// </summary>
	public const int SW_SHOWMAXIMIZED = 3;

	/// <summary>
	/// MonitorFromWindow flags.
	/// </summary>
	public enum MonitorOptions
	{
		/// <summary>
		/// Same values as the int constants above; MonitorFromWindow takes an int, so cast a member
		/// when passing it.
		/// </summary>
		MONITOR_DEFAULTTONULL = 0,
		MONITOR_DEFAULTTOPRIMARY = 1,
		MONITOR_DEFAULTTONEAREST = 2
	}

	[DllImport("user32", EntryPoint = "GetWindowPlacement")]
	public static extern bool GetWindowPlacement(IntPtr hwnd, ref WINDOWPLACEMENT winPlace);

	[DllImport("shell32", CallingConvention = CallingConvention.StdCall)]
	public static extern int SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

	[DllImport("user32", SetLastError = true)]
	public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

	[DllImport("user32")]
	public static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

	/// <summary>
	/// Returns an HRESULT; compare the result with S_OK. The Shcore functions are the per-monitor
	/// DPI API, and IsProcessDPIAware and SetProcessDPIAware below are the older user32 system-wide
	/// form.
	/// </summary>
	[DllImport("Shcore.dll")]
	public static extern int GetProcessDpiAwareness(IntPtr hprocess, out ProcessDpiAwareness value);

	[DllImport("Shcore.dll")]
	public static extern int SetProcessDpiAwareness(ProcessDpiAwareness value);

	[DllImport("user32.dll")]
	public static extern bool IsProcessDPIAware();

	[DllImport("user32.dll")]
	public static extern int SetProcessDPIAware();

	/// <summary>
	/// Also returns an HRESULT; xDpi and yDpi are written only when it succeeds.
	/// </summary>
	[DllImport("shcore.dll")]
	public static extern int GetDpiForMonitor(IntPtr hMonitor, int dpiType, ref uint xDpi, ref uint yDpi);

	[DllImport("user32.dll")]
	public static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flag);
}

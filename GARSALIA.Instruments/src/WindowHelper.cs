/*
 * Calls the Win32 SetForegroundWindow on the main window handle of each running process with the
 * name given in the code; nothing happens when none is running.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GARSALIA.Instruments
{
    public static class WindowHelper
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(System.IntPtr hWnd);
        public static void BringInspireToFront()
        {
            Process[] processes = Process.GetProcessesByName("Inspire");
            foreach (Process proc in processes)
            {
                SetForegroundWindow(proc.MainWindowHandle);
            }
        }
    }
}

using System;
using System.Windows;
using System.Windows.Media;

namespace UI.WpfCore.WindowSupport
{
    /// <summary>
    /// Process DPI awareness as Shcore's Get/SetProcessDpiAwareness take it.
    /// </summary>
    public enum ProcessDpiAwareness
    {
        DpiUnaware = 0,
        SystemDpiAware = 1,
        PerMonitorDpiAware = 2
    }

    /// <summary>
    /// Windows version checks for the DPI calls (Vista is 6.0, 8.1 is 6.3).
    /// </summary>
    public static class OSVersionHelper
    {
        private static bool IsWindowsVersionOrGreater(int major, int minor)
        {
            var os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version >= new Version(major, minor);
        }

        public static bool IsWindowsVistaOrGreater => IsWindowsVersionOrGreater(6, 0);

        public static bool IsWindows8Point1OrGreater => IsWindowsVersionOrGreater(6, 3);
    }

    /// <summary>
    /// The DPI WPF draws the window at; 96 until the window has a presentation source.
    /// </summary>
    public class DpiInformation
    {
        public DpiInformation(double wpfDpiX, double wpfDpiY)
        {
            WpfDpiX = wpfDpiX;
            WpfDpiY = wpfDpiY;
        }

        public double WpfDpiX { get; }

        public double WpfDpiY { get; }
    }

    /// <summary>
    /// Window base of the shell windows: reads its DPI when its handle is created.
    /// </summary>
    public abstract class DpiAwareWindow : Window
    {
        protected DpiAwareWindow()
        {
            SourceInitialized += (s, e) =>
            {
                var toDevice = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
                DpiInformation = new DpiInformation(96.0 * toDevice.M11, 96.0 * toDevice.M22);
            };
        }

        public DpiInformation DpiInformation { get; private set; } = new DpiInformation(96.0, 96.0);
    }
}

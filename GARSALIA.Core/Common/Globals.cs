using System;
using System.IO;
using System.Linq;

namespace GARSALIA.Core
{
    /// <summary>
    /// Process-wide settings and services: whether the code runs under a unit-test runner, the
    /// shared random source, the per-user settings folder and the culture-change event.
    /// </summary>
    public static class Globals
    {
        private static bool? _inUnitTest;
        private static string _settingsFilePath;

        /// <summary>
        /// True when a unit-test framework is loaded in the process (xunit, NUnit, MSTest), unless
        /// set explicitly.
        /// </summary>
        public static bool InUnitTest
        {
            get
            {
                if (_inUnitTest == null)
                {
                    _inUnitTest = AppDomain.CurrentDomain.GetAssemblies().Any(a =>
                    {
                        var name = a.GetName().Name;
                        return name.StartsWith("xunit", StringComparison.OrdinalIgnoreCase)
                               || name.Equals("nunit.framework", StringComparison.OrdinalIgnoreCase)
                               || name.StartsWith("Microsoft.VisualStudio.TestPlatform.TestFramework", StringComparison.OrdinalIgnoreCase)
                               || name.StartsWith("Microsoft.VisualStudio.QualityTools.UnitTestFramework", StringComparison.OrdinalIgnoreCase);
                    });
                }
                return _inUnitTest.Value;
            }
            set => _inUnitTest = value;
        }

        public static GarsaliaRandom Rand { get; } = new GarsaliaRandom();

        /// <summary>
        /// Folder of the per-user settings files (%APPDATA%\ZenmeRen\Settings by default),
        /// created on first use.
        /// </summary>
        public static string SettingsFilePath
        {
            get
            {
                if (_settingsFilePath == null)
                {
                    _settingsFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenmeRen", "Settings");
                }
                Directory.CreateDirectory(_settingsFilePath);
                return _settingsFilePath;
            }
            set => _settingsFilePath = value;
        }

        /// <summary>Fired by the culture settings when the program's culture is set.</summary>
        public static CultureChangedEvent CultureChangedEvent { get; } = new CultureChangedEvent();
    }

    /// <summary>A thread-safe random source.</summary>
    public class GarsaliaRandom
    {
        private readonly Random _random = new Random();
        private readonly object _lock = new object();

        /// <summary>A number in [0, max).</summary>
        public double GetDouble(double max) => GetDouble(0, max);

        /// <summary>A number in [min, max).</summary>
        public double GetDouble(double min, double max)
        {
            lock (_lock) return min + _random.NextDouble() * (max - min);
        }

        /// <summary>A whole number from min to max, both included.</summary>
        public int GetInt(int min, int max)
        {
            lock (_lock) return max <= min ? min : _random.Next(min, max + 1);
        }
    }
}

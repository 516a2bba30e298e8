/*
 * Forwards graphics trace text to a logger named after this class. Calls to WriteLine and
 * LogMessage are removed from the build unless ENABLE_VERBOSE_GRAPHICS_LOGGING is defined where
 * they are called. Null or empty strings are dropped before they reach the logger.
 */
using System.Diagnostics;
using System.Reflection;
using GARSALIA;
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal static class GfxLog
    {
        #region Verbose Logging

        [Conditional("ENABLE_VERBOSE_GRAPHICS_LOGGING")]
        public static void WriteLine(string s)
        {
            LogMessage(s);
        }

        [Conditional("ENABLE_VERBOSE_GRAPHICS_LOGGING")]
        private static void LogMessage(string s)
        {
            // A null or empty message returns here, so the logger only ever gets text with at
            // least one character.
            if (s == null || s.Length == 0)
            {
                return;
            }
            logger.Trace(s);
        }

        static private readonly ILogIt logger = LogItFactory.Instance.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        #endregion
        
    } // class GfxLog
}

using System;

namespace GARSALIA.Logging
{
    /// <summary>
    /// A logger that discards every message; the quiet loggers of this assembly use it.
    /// (Belongs to GARSALIA.Logging, which does not hold it yet; internal here so that one added
    /// there takes over without a clash.)
    /// </summary>
    internal class LogItTestDouble : ILogIt
    {
        public string Name => "LogItTestDouble";
        public void Trace(string message) { }
        public void Trace(string message, Exception exception) { }
        public void Debug(string message) { }
        public void Debug(string message, Exception exception) { }
        public void Info(string message) { }
        public void Info(string message, Exception exception) { }
        public void Warn(string message) { }
        public void Warn(string message, Exception exception) { }
        public void Error(string message) { }
        public void Error(string message, Exception exception) { }
        public void Fatal(string message) { }
        public void Fatal(string message, Exception exception) { }
    }
}

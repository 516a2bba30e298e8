/*
 * Hands out ILogIt loggers that forward each call to the NLog logger of the same name, creating
 * one wrapper per name and reusing it afterwards. Every level method funnels into Write, which
 * drops the message when NLog has that level disabled for the logger and otherwise logs it
 * unformatted, with its exception.
 */
using System;
using System.Collections.Concurrent;
using NLog;

namespace GARSALIA.Logging
{
    /// <summary>
    /// Hands out the named loggers. They write through NLog, so the NLog configuration in force
    /// (NLog.config beside the program, or one set on NLog.LogManager) decides where messages go.
    /// </summary>
    public class LogItFactory
    {
        /// <summary>
        /// One wrapper per name. When threads race on a new name, GetOrAdd may run the factory more
        /// than once, but it stores only one result and returns that to all callers.
        /// </summary>
        private readonly ConcurrentDictionary<string, ILogIt> _loggers = new ConcurrentDictionary<string, ILogIt>();

        /// <summary>
        /// Shared instance; the solvers' static loggers take theirs from it.
        /// </summary>
        public static LogItFactory Instance { get; } = new LogItFactory();

        public ILogIt GetLogger(string name)
        {
            // ConcurrentDictionary rejects null keys, so null is mapped to the empty name and
            // shares that name's logger.
            name = name ?? string.Empty;
            return _loggers.GetOrAdd(name, n => new NLogLogIt(LogManager.GetLogger(n)));
        }

        private sealed class NLogLogIt : ILogIt
        {
            private readonly Logger _logger;

            public NLogLogIt(Logger logger)
            {
                _logger = logger;
            }

            public string Name => _logger.Name;

            public void Trace(string message) => Write(LogLevel.Trace, message, null);
            public void Trace(string message, Exception exception) => Write(LogLevel.Trace, message, exception);
            public void Debug(string message) => Write(LogLevel.Debug, message, null);
            public void Debug(string message, Exception exception) => Write(LogLevel.Debug, message, exception);
            public void Info(string message) => Write(LogLevel.Info, message, null);
            public void Info(string message, Exception exception) => Write(LogLevel.Info, message, exception);
            public void Warn(string message) => Write(LogLevel.Warn, message, null);
            public void Warn(string message, Exception exception) => Write(LogLevel.Warn, message, exception);
            public void Error(string message) => Write(LogLevel.Error, message, null);
            public void Error(string message, Exception exception) => Write(LogLevel.Error, message, exception);
            public void Fatal(string message) => Write(LogLevel.Fatal, message, null);
            public void Fatal(string message, Exception exception) => Write(LogLevel.Fatal, message, exception);

            private void Write(LogLevel level, string message, Exception exception)
            {
                // Checking the level first skips building the event for a disabled level.
                if (!_logger.IsEnabled(level))
                    return;
                // No parameters: the message is taken as it is, braces included.
                _logger.Log(new LogEventInfo(level, _logger.Name, null, message, null, exception));
            }
        }
    }
}

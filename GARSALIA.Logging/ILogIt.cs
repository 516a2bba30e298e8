using System;

namespace GARSALIA.Logging
{
    /// <summary>
    /// A named logger. Each level takes a message, or a message and the exception behind it.
    /// </summary>
    public interface ILogIt
    {
        string Name { get; }

        void Trace(string message);
        void Trace(string message, Exception exception);
        void Debug(string message);
        void Debug(string message, Exception exception);
        void Info(string message);
        void Info(string message, Exception exception);
        void Warn(string message);
        void Warn(string message, Exception exception);
        void Error(string message);
        void Error(string message, Exception exception);
        void Fatal(string message);
        void Fatal(string message, Exception exception);
    }
}

using System;
using System.Runtime.CompilerServices;
using Common.Logging;

namespace LanreFen.FennoVan.Core.Logging
{
    public class ILogTestDouble : ILog
    {
        /// <summary>
        /// The level flags are settable, so a test can turn a level off and check that its
        /// callbacks are then skipped.
        /// </summary>
        public bool IsDebugEnabled { get; set; } = true;

        public bool IsErrorEnabled { get; set; } = true;

        public bool IsFatalEnabled { get; set; } = true;

        public bool IsInfoEnabled { get; set; } = true;

        /// <summary>
        /// The only flag without an initializer, so it starts false and every Trace callback is
        /// skipped until a test sets it.
        /// </summary>
        public bool IsTraceEnabled { get; set; }

        public bool IsWarnEnabled { get; set; } = true;

        /// <summary>
        /// These context properties start null and are never filled here; a caller that
        /// dereferences them without setting them first gets a NullReferenceException.
        /// </summary>
        public IVariablesContext GlobalVariablesContext { get; set; }
        public IVariablesContext ThreadVariablesContext { get; set; }
        public INestedVariablesContext NestedThreadVariablesContext { get; set; }

        /// <summary>
        /// The message object is never converted to text, so a ToString override on it does not
        /// run.
        /// </summary>
        public void Trace(object message)
        {
            if (IsTraceEnabled)
            {
            }
        }

        /// <summary>
        /// The exception is neither rethrown nor inspected.
        /// </summary>
        public void Trace(object message, Exception exception)
        {
            if (IsTraceEnabled)
            {
            }
        }

        /// <summary>
        /// string.Format is not called, so a format string that does not match args raises no
        /// FormatException here, unlike in the callback overloads.
        /// </summary>
        public void TraceFormat(string format, params object[] args)
        {
            if (IsTraceEnabled)
            {
            }
        }

        public void TraceFormat(string format, Exception exception, params object[] args)
        {
            if (IsTraceEnabled)
            {
            }
        }

        /// <summary>
        /// The format provider is ignored as well.
        /// </summary>
        public void TraceFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            if (IsTraceEnabled)
            {
            }
        }

        public void TraceFormat(IFormatProvider formatProvider, string format, Exception exception,
            params object[] args)
        {
            if (IsTraceEnabled)
            {
            }
        }

        /// <summary>
        /// Passes string.Format as the FormatMessageHandler, so a call such as m("{0} ms", 12)
        /// inside the callback returns "12 ms"; a null callback throws NullReferenceException once
        /// IsTraceEnabled is true.
        /// </summary>
        public void Trace(Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsTraceEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        /// <summary>
        /// Behaves exactly like the overload without an exception.
        /// </summary>
        public void Trace(Action<FormatMessageHandler> formatMessageCallback, Exception exception)
        {
            if (IsTraceEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        /// <summary>
        /// The lambda binds formatProvider, so the callback formats under that provider: with a
        /// German CultureInfo, m("{0}", 1.5) gives "1,5".
        /// </summary>
        public void Trace(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsTraceEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        /// <summary>
        /// Same provider binding as above; the exception is dropped.
        /// </summary>
        public void Trace(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback,
            Exception exception)
        {
            if (IsTraceEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        /// <summary>
        /// Debug mirrors Trace overload for overload but is enabled by default, so its callback
        /// overloads run with no setup.
        /// </summary>
        public void Debug(object message)
        {
            if (IsDebugEnabled)
            {
            }
        }

        public void Debug(object message, Exception exception)
        {
            if (IsDebugEnabled)
            {
            }
        }

        /// <summary>
        /// Any cost of building args is paid by the caller before the call, since this body
        /// discards them.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            if (IsDebugEnabled)
            {
            }
        }

        public void DebugFormat(string format, Exception exception, params object[] args)
        {
            if (IsDebugEnabled)
            {
            }
        }

        public void DebugFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            if (IsDebugEnabled)
            {
            }
        }

        /// <summary>
        /// Every level's four Format overloads share this empty body, whatever mix of provider,
        /// exception and args they take.
        /// </summary>
        public void DebugFormat(IFormatProvider formatProvider, string format, Exception exception, params object[] args)
        {
            if (IsDebugEnabled)
            {
            }
        }

        /// <summary>
        /// The callback runs synchronously on the calling thread, and any exception it throws
        /// propagates to the caller.
        /// </summary>
        public void Debug(Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsDebugEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        public void Debug(Action<FormatMessageHandler> formatMessageCallback, Exception exception)
        {
            if (IsDebugEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        /// <summary>
        /// Uses the same provider-bound lambda as the Trace overload; a null provider makes
        /// string.Format use the current culture.
        /// </summary>
        public void Debug(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsDebugEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        public void Debug(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback,
            Exception exception)
        {
            if (IsDebugEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        /// <summary>
        /// Info repeats the Debug pattern under IsInfoEnabled.
        /// </summary>
        public void Info(object message)
        {
            if (IsInfoEnabled)
            {
            }
        }

        public void Info(object message, Exception exception)
        {
            if (IsInfoEnabled)
            {
            }
        }

        /// <summary>
        /// Nothing is returned or stored, so tests cannot read back what was logged through this
        /// class.
        /// </summary>
        public void InfoFormat(string format, params object[] args)
        {
            if (IsInfoEnabled)
            {
            }
        }

        public void InfoFormat(string format, Exception exception, params object[] args)
        {
            if (IsInfoEnabled)
            {
            }
        }

        public void InfoFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            if (IsInfoEnabled)
            {
            }
        }

        public void InfoFormat(IFormatProvider formatProvider, string format, Exception exception, params object[] args)
        {
            if (IsInfoEnabled)
            {
            }
        }

        /// <summary>
        /// The formatted string goes back only to the callback; this method neither sees nor keeps
        /// it.
        /// </summary>
        public void Info(Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsInfoEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        public void Info(Action<FormatMessageHandler> formatMessageCallback, Exception exception)
        {
            if (IsInfoEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        public void Info(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsInfoEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        public void Info(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback,
            Exception exception)
        {
            if (IsInfoEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        /// <summary>
        /// Warn repeats the pattern under IsWarnEnabled, which is enabled by default.
        /// </summary>
        public void Warn(object message)
        {
            if (IsWarnEnabled)
            {
            }
        }

        public void Warn(object message, Exception exception)
        {
            if (IsWarnEnabled)
            {
            }
        }

        public void WarnFormat(string format, params object[] args)
        {
            if (IsWarnEnabled)
            {
            }
        }

        public void WarnFormat(string format, Exception exception, params object[] args)
        {
            if (IsWarnEnabled)
            {
            }
        }

        public void WarnFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            if (IsWarnEnabled)
            {
            }
        }

        public void WarnFormat(IFormatProvider formatProvider, string format, Exception exception, params object[] args)
        {
            if (IsWarnEnabled)
            {
            }
        }

        /// <summary>
        /// Turning IsWarnEnabled off makes this overload skip the callback entirely.
        /// </summary>
        public void Warn(Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsWarnEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        public void Warn(Action<FormatMessageHandler> formatMessageCallback, Exception exception)
        {
            if (IsWarnEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        public void Warn(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsWarnEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        public void Warn(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback,
            Exception exception)
        {
            if (IsWarnEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        /// <summary>
        /// Error repeats the pattern under IsErrorEnabled; the exception overloads do not surface
        /// the exception in any way.
        /// </summary>
        public void Error(object message)
        {
            if (IsErrorEnabled)
            {
            }
        }

        public void Error(object message, Exception exception)
        {
            if (IsErrorEnabled)
            {
            }
        }

        public void ErrorFormat(string format, params object[] args)
        {
            if (IsErrorEnabled)
            {
            }
        }

        /// <summary>
        /// The exception parameter comes before args because a params array must be the last
        /// parameter.
        /// </summary>
        public void ErrorFormat(string format, Exception exception, params object[] args)
        {
            if (IsErrorEnabled)
            {
            }
        }

        public void ErrorFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            if (IsErrorEnabled)
            {
            }
        }

        public void ErrorFormat(IFormatProvider formatProvider, string format, Exception exception,
            params object[] args)
        {
            if (IsErrorEnabled)
            {
            }
        }

        /// <summary>
        /// With IsErrorEnabled true, the callback runs even though no error is written anywhere.
        /// </summary>
        public void Error(Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsErrorEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        public void Error(Action<FormatMessageHandler> formatMessageCallback, Exception exception)
        {
            if (IsErrorEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        /// <summary>
        /// The lambda captures formatProvider, so the provider stays in use for every handler call
        /// the callback makes.
        /// </summary>
        public void Error(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsErrorEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        public void Error(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback,
            Exception exception)
        {
            if (IsErrorEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        /// <summary>
        /// Fatal repeats the pattern under IsFatalEnabled and, like the other levels, has no effect
        /// on process state.
        /// </summary>
        public void Fatal(object message)
        {
            if (IsFatalEnabled)
            {
            }
        }

        public void Fatal(object message, Exception exception)
        {
            // Passing an exception here, or to any other level, does not rethrow it.
            if (IsFatalEnabled)
            {
            }
        }

        public void FatalFormat(string format, params object[] args)
        {
            if (IsFatalEnabled)
            {
            }
        }

        public void FatalFormat(string format, Exception exception, params object[] args)
        {
            if (IsFatalEnabled)
            {
            }
        }

        public void FatalFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            if (IsFatalEnabled)
            {
            }
        }

        public void FatalFormat(IFormatProvider formatProvider, string format, Exception exception,
            params object[] args)
        {
            if (IsFatalEnabled)
            {
            }
        }

        /// <summary>
        /// As with the other levels, the only observable effect is the callback's own work.
        /// </summary>
        public void Fatal(Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsFatalEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        public void Fatal(Action<FormatMessageHandler> formatMessageCallback, Exception exception)
        {
            if (IsFatalEnabled)
            {
                formatMessageCallback(string.Format);
            }
        }

        /// <summary>
        /// Same provider-bound handler as the other levels.
        /// </summary>
        public void Fatal(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback)
        {
            if (IsFatalEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }

        public void Fatal(IFormatProvider formatProvider, Action<FormatMessageHandler> formatMessageCallback,
            Exception exception)
        {
            // Nothing follows the callback, so an exception from it leaves no partial state in
            // this logger.
            if (IsFatalEnabled)
            {
                formatMessageCallback((format, args) => string.Format(formatProvider, format, args));
            }
        }
    }
}

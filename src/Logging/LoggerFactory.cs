/*
 * Supplies loggers that write each entry to System.Diagnostics.Trace, with the log type's full
 * name as the category.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;

namespace Garretor.Logging
{
    /// <summary>
    /// Gives the library's loggers, which write to System.Diagnostics.Trace, so a host's trace
    /// listeners receive them.
    /// </summary>
    public class LoggerFactory
    {
        public static LoggerFactory Instance { get; } = new LoggerFactory();

        public ILogger<T> CreateLogger<T>()
        {
            return new TraceLogger<T>();
        }

        private class TraceLogger<T> : ILogger<T>
        {
            /// <summary>
            /// Scopes are not supported; a using block on the null result is still valid C#.
            /// </summary>
            public IDisposable BeginScope<TState>(TState state)
            {
                return null;
            }

            /// <summary>
            /// No filtering by level: every level except None is written.
            /// </summary>
            public bool IsEnabled(LogLevel logLevel)
            {
                return logLevel != LogLevel.None;
            }

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                // The exception follows the formatted message and adds nothing when it is null.
                Trace.WriteLine($"{logLevel}: {formatter(state, exception)} {exception}", typeof(T).FullName);
            }
        }
    }
}

/*
 * Extension methods that give any object, type or name an ILog and add a few helpers on top of
 * ILog. Loggers come from Log.GetLoggerFor once per name and are kept in a process-wide
 * dictionary, so a logger type registered with Log after a name's first use does not affect that
 * name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;

namespace SyriRio.Subtitles
{
    internal static class LogExtensions
    {
        #region Helpers

        /// <summary>
        /// Keyed by the static type T, not the runtime type: this.Log() inside VoxMetadata uses
        /// "SyriRio.Subtitles.VoxMetadata", while a call on a variable typed as an interface uses
        /// the interface name.
        /// </summary>
        public static ILog Log<T>(this T type)
        {
            return Log(typeof(T).FullName);
        }

        public static ILog Log(this Type type)
        {
            return Log(type.FullName);
        }

        private static readonly ConcurrentDictionary<string, ILog> Dictionary = new ConcurrentDictionary<string, ILog>();

        /// <summary>
        /// When threads race, GetOrAdd may run Log.GetLoggerFor more than once for a name, but only
        /// one result is stored and returned.
        /// </summary>
        public static ILog Log(this string objectName)
        {
            return Dictionary.GetOrAdd(objectName, Subtitles.Log.GetLoggerFor);
        }
        #endregion // Helpers

        #region Extensions
        /// <summary>
        /// Formatting happens inside the lambda, so format and args are applied only if the logger
        /// invokes the delegate.
        /// </summary>
        public static void Error(this ILog log, Exception exception, string format, params object[] args)
        {
            log.Error(() => string.Format(format, args), exception);
        }
        public static void Fatal(this ILog log, Exception exception, string format, params object[] args)
        {
            log.Fatal(() => string.Format(format, args), exception);
        }
        public static void Header(this ILog log, string format, params object[] args)
        {
            string header = " ============= " + format + " ============= ";
            log.Info(header, args);
        }
        #endregion Extensions

        private sealed class Timer : IDisposable
        {
            private readonly ILog _logger;
            private readonly string _name;
            private readonly Stopwatch _stopwatch;
            
            public Timer(ILog logger, string name)
            {
                _logger = logger;
                _name = name;
                _stopwatch = Stopwatch.StartNew();
            }

            public void Dispose()
            {
                _stopwatch.Stop();
                _logger.Debug("{0} took {1}", _name, _stopwatch.Elapsed);
            }
        }

        /// <summary>
        /// The stopwatch starts here; disposing the returned Timer, as a using block does, logs the
        /// name and elapsed time at Debug level.
        /// </summary>
        public static IDisposable Time(this ILog logger, string name)
        {
            return new Timer(logger, name);
        }
    }
}

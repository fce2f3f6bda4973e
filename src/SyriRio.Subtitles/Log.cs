/*
 * Factory deciding which ILog each name gets, defaulting to NullLog; LogExtensions calls it once
 * per name and caches the result.
 */
using System;
using System.Collections.Concurrent;

namespace SyriRio.Subtitles
{
    using System.ComponentModel;

    internal static class Log
    {
        private static Type _logType = typeof(NullLog);

        public static void InitializeWith<T>() where T : ILog, new()
        {
            _logType = typeof(T);
        }

        /// <summary>
        /// Once an instance is given here, GetLoggerFor returns it for every name, and nothing in
        /// this class clears it, so later InitializeWith&lt;T&gt; calls change only _logType, which
        /// GetLoggerFor then no longer consults.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void InitializeWith(ILog testLoggerType)
        {
            _logType = testLoggerType.GetType();
            _testLogger = testLoggerType;
        }

        static ILog _testLogger;
        public static ILog GetLoggerFor(string objectName)
        {
            if (_testLogger != null) return _testLogger;
            var log = Activator.CreateInstance(_logType) as ILog;
            if (log != null) log.InitializeFor(objectName);
            return log;
        }
    }
}

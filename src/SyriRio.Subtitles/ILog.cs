/*
 * Logging contract used across the subtitle code, with a no-op implementation that Log hands out
 * until another logger type is registered. Each level has a format-string overload and a
 * Func<string> overload, so a caller can defer building a message until the logger invokes the
 * delegate. Warn, Error and Fatal also take an exception.
 */
namespace SyriRio.Subtitles
{
    using System;

    internal interface ILog
    {
        /// <summary>
        /// Log.GetLoggerFor calls this with the requested name right after creating an instance; a
        /// test logger given to Log.InitializeWith is returned without this call.
        /// </summary>
        void InitializeFor(string loggerName);

        void Trace(string message, params object[] formatting);
        void Trace(Func<string> message);
        void Debug(string message, params object[] formatting);
        void Debug(Func<string> message);
        void Info(string message, params object[] formatting);
        void Info(Func<string> message);
        void Warn(string message, params object[] formatting);
        void Warn(Func<string> message);
        void Warn(Exception exception, string message, params object[] formatting);
        void Warn(Func<string> message, Exception exception);
        void Error(string message, params object[] formatting);
        void Error(Func<string> message);
        void Error(Exception exception, string message, params object[] formatting);
        void Error(Func<string> message, Exception exception);
        void Fatal(string message, params object[] formatting);
        void Fatal(Func<string> message);
        void Fatal(Exception exception, string message, params object[] formatting);
        void Fatal(Func<string> message, Exception exception);
    }

    /// <summary>
    /// Default logger type of Log: every member returns without touching its arguments, so a
    /// Func&lt;string&gt; message is never invoked and format arguments are never formatted.
    /// </summary>
    internal class NullLog : ILog, ILog<NullLog>
    {
        public void InitializeFor(string loggerName){}

        public void Trace(string message, params object[] formatting) {  }
        public void Trace(Func<string> message) {  }
        public void Debug(string message, params object[] formatting) {  }
        public void Debug(Func<string> message) {  }
        public void Info(string message, params object[] formatting) {  }
        public void Info(Func<string> message) {  }
        public void Warn(string message, params object[] formatting) {  }
        public void Warn(Func<string> message) {  }
        public void Warn(Exception exception, string message, params object[] formatting) {  }
        public void Warn(Func<string> message, Exception exception) {  }
        public void Error(string message, params object[] formatting) {  }
        public void Error(Func<string> message) {  }
        public void Error(Exception exception, string message, params object[] formatting) {  }
        public void Error(Func<string> message, Exception exception) {  }
        public void Fatal(string message, params object[] formatting) {  }
        public void Fatal(Func<string> message) {  }
        public void Fatal(Exception exception, string message, params object[] formatting) {  }
        public void Fatal(Func<string> message, Exception exception) {  }
    }
}

/*
 * Adapts log4net to the SyriRio ILog interface. Every Trace, Debug, Info, Warn, Error and Fatal
 * overload passes its message to Write as a delegate, together with the matching log4net level.
 * Formatting and message building therefore run only when that level is enabled. InitializeFor
 * must be called before any logging call, since _logger is null until then. Entries are logged
 * with this class as the stack boundary type, so log4net's caller location skips these wrapper
 * frames.
 */
using System;
using log4net.Config;
using log4net.Core;

namespace SyriRio.ExportPlayer
{
	/// <summary>
	/// SyriRio.ILog over log4net. The log4net section of App.config is read once, before the
	/// first logger is made.
	/// </summary>
	public class Log4NetLog : ILog, ILog<Log4NetLog>
	{
		static Log4NetLog()
		{
			XmlConfigurator.Configure();
		}

		/// <summary>
		/// Set by InitializeFor. Each instance wraps a single named log4net logger.
		/// </summary>
		log4net.ILog _logger;

		private void Write(Level level, Func<string> message, Exception exception = null)
		{
			// The message is built only when the level is enabled.
			if (_logger.Logger.IsEnabledFor(level))
			{
				_logger.Logger.Log(typeof(Log4NetLog), level, message(), exception);
			}
		}

		/// <summary>
		/// For example, Format("Opened {0}", new object[] { "a.mp4" }) gives "Opened a.mp4", while
		/// Format("{x}", null) returns "{x}" unchanged. A non-empty array with a bad format string
		/// still throws FormatException.
		/// </summary>
		private static string Format(string message, object[] formatting)
		{
			// Without arguments the message is taken as it is, so braces in a path do not throw.
			return formatting == null || formatting.Length == 0 ? message : string.Format(message, formatting);
		}

		/// <summary>
		/// log4net hands back the same logger object for the same name, so instances initialised
		/// with one name share its level and appenders.
		/// </summary>
		public void InitializeFor(string loggerName)
		{
			_logger = log4net.LogManager.GetLogger(loggerName);
		}

		#region ILog Implementation

		/// <summary>
		/// The lambda captures the params array, and string.Format runs on it only if Trace is
		/// enabled.
		/// </summary>
		public void Trace(string message, params object[] formatting)
		{
			Write(Level.Trace, () => Format(message, formatting));
		}

		public void Trace(Func<string> message)
		{
			Write(Level.Trace, message);
		}

		public void Debug(string message, params object[] formatting)
		{
			Write(Level.Debug, () => Format(message, formatting));
		}

		public void Debug(Func<string> message)
		{
			Write(Level.Debug, message);
		}

		public void Info(string message, params object[] formatting)
		{
			Write(Level.Info, () => Format(message, formatting));
		}

		public void Info(Func<string> message)
		{
			Write(Level.Info, message);
		}

		public void Warn(string message, params object[] formatting)
		{
			Write(Level.Warn, () => Format(message, formatting));
		}
		public void Warn(Func<string> message)
		{
			Write(Level.Warn, message);
		}
		/// <summary>
		/// The exception is passed to log4net apart from the message, so appenders can render its
		/// type and stack trace.
		/// </summary>
		public void Warn(Exception exception, string message, params object[] formatting)
		{
			Write(Level.Warn, () => Format(message, formatting), exception);
		}
		public void Warn(Func<string> message, Exception exception)
		{
			Write(Level.Warn, message, exception);
		}
		public void Error(string message, params object[] formatting)
		{
			Write(Level.Error, () => Format(message, formatting));
		}
		public void Error(Func<string> message)
		{
			Write(Level.Error, message);
		}
		public void Error(Exception exception, string message, params object[] formatting)
		{
			Write(Level.Error, () => Format(message, formatting), exception);
		}
		public void Error(Func<string> message, Exception exception)
		{
			Write(Level.Error, message, exception);
		}
		public void Fatal(string message, params object[] formatting)
		{
			Write(Level.Fatal, () => Format(message, formatting));
		}
		public void Fatal(Func<string> message)
		{
			Write(Level.Fatal, message);
		}
		public void Fatal(Exception exception, string message, params object[] formatting)
		{
			Write(Level.Fatal, () => Format(message, formatting), exception);
		}
		public void Fatal(Func<string> message, Exception exception)
		{
			Write(Level.Fatal, message, exception);
		}

		#endregion ILog Implementation
	}
}

/*
 * Supplies ILog instances by name. Log records which ILog type to create, NullLog unless
 * InitializeWith changes it, or a single fixed instance that is returned for every name.
 * LogExtensions caches one logger per name, so each name is created once. Its helpers add deferred
 * formatting, a banner line and a disposable timer that logs the elapsed time at Debug level,
 * while NullLog discards everything.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SyriRio
{	
	public static class Log
	{
		private static ILog _testLogger;

		private static Type _logType = typeof (NullLog);
		
		/// <summary>
		///     Sets the type of log to use
		/// </summary>
		public static void InitializeWith<T>() where T : ILog, new()
		{
			_logType = typeof (T);
		}

		/// <summary>
		///     Sets the type of log to use
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void InitializeWith(ILog testLoggerType)
		{
			// GetLoggerFor returns this fixed instance for every name and never passes it to
			// InitializeFor.
			_logType = testLoggerType.GetType();
			_testLogger = testLoggerType;
		}
		
		/// <summary>
		///     Gets a new (instantiated) type of <see cref="ILog"/> that can be used for logging
		/// </summary>
		/// <param name="objectName">The type that is performing the logging.  Used to include contextual information</param>
		/// <returns>An instantiated type of <see cref="ILog"/> </returns>
		public static ILog GetLoggerFor(string objectName)
		{
			if(_testLogger != null)
			{
				return _testLogger;
			}

			// The type needs a public parameterless constructor, which InitializeWith<T> enforces
			// through its new() constraint.
			var log = Activator.CreateInstance(_logType) as ILog;
			if(log != null) 
				log.InitializeFor(objectName);

			return log;
		}
	}

	public static class LogExtensions
	{
		private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, ILog> Dictionary 
			= new System.Collections.Concurrent.ConcurrentDictionary<string, ILog>();

		/// <summary>
		/// Uses the static type T, so calling it on a variable declared as a base type logs under
		/// the base type's name.
		/// </summary>
		public static ILog Log<T>(this T type) { return Log(typeof (T).FullName); }
		
		public static ILog Log(this Type type) { return Log(type.FullName); }

		public static ILog Log(this string objectName)
		{
			// A name that is already cached keeps its logger after a later InitializeWith; under
			// contention GetOrAdd may run the factory more than once but stores one result.
			return Dictionary.GetOrAdd(objectName, SyriRio.Log.GetLoggerFor);
		}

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
			const string heading = " ============= ";
			// The banner is added before formatting, so placeholders in format still match args:
			// Header("Run {0}", 3) logs " ============= Run 3 ============= ".
			var text = heading + format + heading;
			log.Info(text, args);
		}

		/// <summary>
		/// Meant for a using block: disposal stops the stopwatch and logs, for example, "Load took
		/// 00:00:01.2000000" at Debug level.
		/// </summary>
		public static IDisposable Time(this ILog logger, string name)
		{
			return new Timer(logger, name);
		}

		sealed class Timer : IDisposable
		{
			readonly string _name;
			readonly ILog _logger;
			readonly Stopwatch _stopwatch;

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

	}

	/// <summary>
	/// Its delegate overloads never invoke the delegate, so no message text is built.
	/// </summary>
	public class NullLog : ILog, ILog<NullLog>
	{
		public void InitializeFor(string loggerName) {}

		#region ILog Implementation

		public void Trace(string message, params object[] formatting) { }

		public void Trace(Func<string> message) { }

		public void Debug(string message, params object[] formatting) {}

		public void Debug(Func<string> message) { }

		public void Info(string message, params object[] formatting) { }

		public void Info(Func<string> message) { }

		public void Warn(string message, params object[] formatting) { }

		public void Warn(Func<string> message) { }

		public void Warn(Exception exception, string message, params object[] formatting) { }

		public void Warn(Func<string> message, Exception exception) { }

		public void Error(string message, params object[] formatting) { }

		public void Error(Func<string> message) { }

		public void Error(Exception exception, string message, params object[] formatting) { }

		public void Error(Func<string> message, Exception exception) { }

		public void Fatal(string message, params object[] formatting) { }

		public void Fatal(Func<string> message) { }

		public void Fatal(Exception exception, string message, params object[] formatting) { }

		public void Fatal(Func<string> message, Exception exception) { }
		#endregion ILog Implementation

	}
}

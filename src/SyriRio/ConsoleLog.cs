/*
 * Writes log entries to standard output, each prefixed with the local time, the level, the current
 * thread and the last dot-separated part of the logger name. Every public level method builds its
 * message text, by string.Format or by running the delegate, and passes it to Write. Write
 * discards TRACE entries and prints the rest, followed by exception details when one is given. The
 * logger name is the only state each instance keeps.
 */
using System;
using System.Linq;
using System.Threading;

namespace SyriRio
{
	public class ConsoleLog : ILog, ILog<ConsoleLog>
	{
		string _loggerName;

		private void Write(string level, string message, Exception exception = null)
		{
			// Placeholder 1 right-aligns the level in five characters, so "INFO" prints as " INFO"
			// and "ERROR" fills the field, which keeps the bracketed thread and name in one
			// column.
			const string format = "{0} {1,5} [{2}][{3}]";

			const string trace = "TRACE";
			// Trace entries are dropped only here, after the caller has already formatted the
			// message or run its delegate, so trace calls still pay that cost.
			if (level == trace)
			{
				return;
			}

			// Uses the long time pattern of the current culture; no date is printed.
			string now = DateTime.Now.ToLongTimeString();
			string threadName = Thread.CurrentThread.Name;
			// Unnamed threads are shown by their managed thread ID instead.
			if(string.IsNullOrEmpty(threadName))
				threadName = Thread.CurrentThread.ManagedThreadId.ToString();
			// InitializeFor must run before any write, because the name is split here.
			// "SyriRio.Elx.Foo" shows as "Foo".
			string name = (_loggerName.Split('.').LastOrDefault());

			var logStart = string.Format(format, now, level, threadName, name??"None");

			Console.Out.WriteLine("{0}  {1}", logStart, message);
			if (exception != null)
			{
				// The leading NewLine argument leaves an empty line before the exception's full
				// type name, message and stack trace.
				Console.Out.WriteLine("{0}{1}: {2} {3}", Environment.NewLine, exception.GetType().FullName, exception.Message, exception.StackTrace);
			}
		}

		public void InitializeFor(string loggerName)
		{
			_loggerName = loggerName;
		}

		#region ILog Implementation

		public void Trace(string message, params object[] formatting)
		{
			Write("TRACE", string.Format(message, formatting));
		}

		public void Trace(Func<string> message)
		{
			Write("TRACE", message());
		}

		public void Debug(string message, params object[] formatting)
		{
			Write("DEBUG", string.Format(message, formatting));
		}

		public void Debug(Func<string> message)
		{
			Write("DEBUG", message());
		}

		public void Info(string message, params object[] formatting)
		{
			Write("INFO", string.Format(message, formatting));
		}

		public void Info(Func<string> message)
		{
			Write("INFO", message());
		}

		public void Warn(string message, params object[] formatting)
		{
			Write("WARN", string.Format(message, formatting));
		}
		public void Warn(Func<string> message)
		{
			Write("WARN", message());
		}
		public void Warn(Exception exception, string message, params object[] formatting)
		{
			Write("WARN", string.Format(message, formatting), exception);
		}
		public void Warn(Func<string> message, Exception exception)
		{
			Write("WARN", message(), exception);
		}
		public void Error(string message, params object[] formatting)
		{
			Write("ERROR", string.Format(message, formatting));
		}
		public void Error(Func<string> message)
		{
			Write("ERROR", message());
		}
		public void Error(Exception exception, string message, params object[] formatting)
		{
			Write("ERROR", string.Format(message, formatting), exception);
		}
		public void Error(Func<string> message, Exception exception)
		{
			Write("ERROR", message(), exception);
		}
		public void Fatal(string message, params object[] formatting)
		{
			Write("FATAL", string.Format(message, formatting));
		}
		public void Fatal(Func<string> message)
		{
			Write("FATAL", message());
		}
		public void Fatal(Exception exception, string message, params object[] formatting)
		{
			Write("FATAL", string.Format(message, formatting), exception);
		}
		public void Fatal(Func<string> message, Exception exception)
		{
			Write("FATAL", message(), exception);
		}

		#endregion ILog Implementation
	}

}

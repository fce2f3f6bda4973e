/*
 * Declares the logging contract used across the program. Each level, from Trace to Fatal, has a
 * format-string overload and a deferred-message overload. Warn, Error and Fatal also have
 * overloads that take an exception.
 */
using System;

namespace SyriRio
{
	public interface ILog
	{
		void InitializeFor(string loggerName);

		void Trace(string message, params object[] formatting);

		/// <summary>
		/// The delegate lets an implementation build the message only when it is actually written.
		/// </summary>
		void Trace(Func<string> message);

		void Debug(string message, params object[] formatting);

		void Debug(Func<string> message);

		void Info(string message, params object[] formatting);

		void Info(Func<string> message);

		void Warn(string message, params object[] formatting);

		void Warn(Func<string> message);

		void Warn(Exception exception, string message, params object[] formatting);

		/// <summary>
		/// The exception comes after the delegate here but before the format string in the overload
		/// above.
		/// </summary>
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
	/// Marks a logger class by its own type, e.g. NullLog : ILog&lt;NullLog&gt;.
	/// </summary>
	public interface ILog<T>
	{
	}
}

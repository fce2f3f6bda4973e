/*
 * Models an operation result: Response<T> holds either success data or an array of failure
 * reasons. The static Response class builds both kinds. The extension methods chain steps: Select
 * runs the next step only on success and otherwise carries the reasons into the new result type,
 * while OnFailure reacts to failures.
 */
using System;
using MediatR;
using System.Collections.Generic;
using System.Linq;

namespace SyriRio.Elx
{
	public static class ResponseExtensions
	{
		public static Response<TResult> Select<TData, TResult>(this Response<TData> response, Func<TData, Response<TResult>> onSuccess)
		{
			// On failure the reasons are copied into a Response<TResult>, so a failure passes
			// through a chain of steps whose types change.
			return response.Succeeded
				? onSuccess(response.ValueOrDefault(default(TData)))
				: Response.FromFailures<TResult>(response.ReasonsOrEmpty());
		}
		public static Response<TResult> OnFailure<TData, TResult>(this Response<TData> response, Func<IEnumerable<Reason<Unit>>, Response<TResult>> onFailure)
		{
			return response.Failed
				? onFailure(response.ReasonsOrEmpty())
				: Response.FromFailure<TResult>(Reason<Unit>.Empty);
		}

		/// <summary>
		/// The action runs only on failure, and the same instance comes back so calls can chain.
		/// </summary>
		public static Response<TData> OnFailure<TData>(this Response<TData> response, Action<IEnumerable<Reason<Unit>>> onFailure)
		{
			if (response.Failed)
			{
				onFailure(response.ReasonsOrEmpty());
			}

			return response;
		}
		
		public static Response<TData> ToResponse<TData>(this TData response)
		{
			return Response.FromSuccess(response);
		}
	}

	public static class Response
	{
		public static Response<Unit> FromSuccess()
		{
			return new Response<Unit>(Unit.Default);
		}

		public static Response<TData> FromSuccess<TData>(TData data)
		{
			return new Response<TData>(data);
		}

		public static Response<Unit> FromFailure(string message)
		{
			return new Response<Unit>(new List<Reason<Unit>> { Reason.From(message) }.AsReadOnly());
		}

		public static Response<Unit> FromFailure(Reason<Unit> reason)
		{
			return new Response<Unit>(new List<Reason<Unit>> { reason }.AsReadOnly());
		}
		
		public static Response<TData> FromFailure<TData>(Reason<Unit> reason)
		{
			return new Response<TData>(new List<Reason<Unit>> { reason }.AsReadOnly());
		}

		public static Response<TData> FromFailures<TData>(params Reason<Unit>[] reasons)
		{
			return new Response<TData>(reasons);
		}
		
		public static Response<TData> FromFailures<TData>(IEnumerable<Reason<Unit>> reasons)
		{
			return new Response<TData>(reasons.ToArray());
		}
	}

	/// <summary>
	/// Either a success holding data or a failure holding the reasons.
	/// </summary>
	public class Response<T>
	{
		private readonly T _data;
		/// <summary>
		/// Starts empty, so ReasonsOrEmpty on a success yields no reasons rather than null.
		/// </summary>
		private readonly Reason<Unit>[] _reasons = new Reason<Unit>[0];

		public Response(T data)
		{
			_data = data;
			Succeeded = true;
		}

		/// <summary>
		/// Succeeded stays false even for an empty list, so no reasons still means failure, and a
		/// null list throws from ToArray.
		/// </summary>
		public Response(IEnumerable<Reason<Unit>> reasons)
		{
			_reasons = reasons.ToArray();
		}

		public bool Succeeded { get; }

		public bool Failed => !Succeeded;

		/// <summary>
		/// The data of a success; defaultValue for a failure.
		/// </summary>
		public T ValueOrDefault(T defaultValue) => Succeeded ? _data : defaultValue;

		/// <summary>
		/// The reasons of a failure; none for a success.
		/// </summary>
		public IEnumerable<Reason<Unit>> ReasonsOrEmpty() => _reasons;
	}
}

using System;
using MediatR;

namespace SyriRio.Elx
{
	/// <summary>
	/// A request handler whose work is the Handler delegate that the subclass's constructor assigns.
	/// </summary>
	public abstract class RequestHandler<TRequest, TResponse> : IRequestHandler<TRequest, TResponse>
		where TRequest : IRequest<TResponse>
	{
		protected Func<TRequest, TResponse> Handler { get; set; }

		public TResponse Handle(TRequest message)
		{
			return Handler(message);
		}
	}
}

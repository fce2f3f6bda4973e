using System.Threading;
using System.Threading.Tasks;

namespace MediatR
{
    /// <summary>
    /// Async handler for asynchronous and cancellable <see cref="ICancellableAsyncRequest{TResponse}"/>.
    /// </summary>
    /// <typeparam name="TRequest">The type of request being handled.</typeparam>
    /// <typeparam name="TResponse">The type of response from the handler.</typeparam>
    public interface ICancellableAsyncRequestHandler<in TRequest, TResponse> where TRequest : ICancellableAsyncRequest<TResponse>
    {
        /// <summary>
        /// The token arrives with the request. The handler returns the response as a Task.
        /// </summary>
        Task<TResponse> Handle(TRequest message, CancellationToken cancellationToken);
    }
}

using System.Threading;
using System.Threading.Tasks;

namespace MediatR
{
    /// <summary>
    /// Defines a mediator to encapsulate request/response and publishing interaction patterns
    /// </summary>
    public interface IMediator
    {
        /// <summary>
        /// Send a request that will expect a single response
        /// </summary>
        /// <typeparam name="TResponse">Response type</typeparam>
        /// <param name="request">Request object</param>
        /// <returns>Response</returns>
        TResponse Send<TResponse>(IRequest<TResponse> request);

        /// <summary>
        /// Send an asynchronous request that will expect a single response
        /// </summary>
        /// <typeparam name="TResponse">Response type</typeparam>
        /// <param name="request">Request object</param>
        /// <returns>Response</returns>
        Task<TResponse> SendAsync<TResponse>(IAsyncRequest<TResponse> request);

        /// <summary>
        /// Send an asynchronous, cancellable request that will expect a single response
        /// </summary>
        /// <typeparam name="TResponse">Response type</typeparam>
        /// <param name="request">Request object</param>
        /// <param name="cancellationToken">Cancellation token for the async task</param>
        Task<TResponse> SendAsync<TResponse>(ICancellableAsyncRequest<TResponse> request, CancellationToken cancellationToken);

        /// <summary>
        /// Publish a synchronous notification that requires no response
        /// </summary>
        /// <param name="notification">Notification object</param>
        void Publish(INotification notification);

        /// <summary>
        /// Publish an asynchronous notification that requires no response
        /// </summary>
        /// <param name="notification">Notification object</param>
        Task PublishAsync(IAsyncNotification notification);

        /// <summary>
        /// Publish an asynchronous, cancellable notification that requires no response
        /// </summary>
        /// <param name="notification">Notification object</param>
        /// <param name="cancellationToken">Cancellation token for the async task</param>
        Task PublishAsync(ICancellableAsyncNotification notification, CancellationToken cancellationToken);
    }
}

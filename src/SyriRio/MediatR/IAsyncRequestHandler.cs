using System.Threading.Tasks;

namespace MediatR
{
    /// <summary>
    /// Async handler for asynchronous <see cref="IAsyncRequest{TResponse}" />.
    /// </summary>
    /// <typeparam name="TRequest">The type of request being handled.</typeparam>
    /// <typeparam name="TResponse">The type of response from the handler.</typeparam>
    public interface IAsyncRequestHandler<in TRequest, TResponse> where TRequest : IAsyncRequest<TResponse>
    {
        /// <summary>
        /// TRequest is contravariant, so a handler for a base request type accepts derived
        /// requests.
        /// </summary>
        Task<TResponse> Handle(TRequest message);
    }
}

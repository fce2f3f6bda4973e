namespace MediatR
{
    /// <summary>
    /// Synchronous handler for <see cref="IRequest{TResponse}" />.
    /// </summary>
    /// <typeparam name="TRequest">The type of request being handled.</typeparam>
    /// <typeparam name="TResponse">The type of response from the handler.</typeparam>
    public interface IRequestHandler<in TRequest, out TResponse> where TRequest : IRequest<TResponse>
    {
        /// <summary>
        /// TRequest is in and TResponse is out, so the handler is variant on both sides.
        /// </summary>
        TResponse Handle(TRequest message);
    }
}

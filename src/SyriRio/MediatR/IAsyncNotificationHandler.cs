using System.Threading.Tasks;

namespace MediatR
{
    /// <summary>
    /// Async handler for asynchronous <see cref="IAsyncNotification" />.
    /// </summary>
    /// <typeparam name="TNotification">The type of notification being handled.</typeparam>
    public interface IAsyncNotificationHandler<in TNotification> where TNotification : IAsyncNotification
    {
        /// <summary>
        /// The in modifier lets a handler for a base notification type also handle derived ones.
        /// </summary>
        Task Handle(TNotification notification);
    }
}

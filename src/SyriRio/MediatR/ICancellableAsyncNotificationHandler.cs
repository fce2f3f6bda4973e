using System.Threading;
using System.Threading.Tasks;

namespace MediatR
{
    /// <summary>
    /// Async handler for asynchronous and cancellable <see cref="ICancellableAsyncNotification"/>.
    /// </summary>
    /// <typeparam name="TNotification">The type of notification being handled.</typeparam>
    public interface ICancellableAsyncNotificationHandler<in TNotification> where TNotification : ICancellableAsyncNotification
    {
        /// <summary>
        /// The caller's cancellation token is handed to the handler along with the notification.
        /// </summary>
        Task Handle(TNotification notification, CancellationToken cancellationToken);
    }
}

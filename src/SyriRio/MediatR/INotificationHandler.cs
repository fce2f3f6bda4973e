namespace MediatR
{
    /// <summary>
    /// A handler for a synchronous notification with no response.
    /// </summary>
    /// <typeparam name="TNotification">The type of notification being handled</typeparam>
    public interface INotificationHandler<in TNotification> where TNotification : INotification
    {
        /// <summary>
        /// Handles a notification
        /// </summary>
        /// <param name="notification">The notification</param>
        void Handle(TNotification notification);
    }
}

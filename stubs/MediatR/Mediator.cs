// Stands in for MediatR 2.x's Mediator (not served): resolves the handler for a request through
// the factories and calls it.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace MediatR
{
    public class Mediator : IMediator
    {
        private readonly SingleInstanceFactory _singleInstanceFactory;
        private readonly MultiInstanceFactory _multiInstanceFactory;

        public Mediator(SingleInstanceFactory singleInstanceFactory, MultiInstanceFactory multiInstanceFactory)
        {
            _singleInstanceFactory = singleInstanceFactory;
            _multiInstanceFactory = multiInstanceFactory;
        }

        public TResponse Send<TResponse>(IRequest<TResponse> request)
        {
            return (TResponse)HandleSingle(typeof(IRequestHandler<,>), request, typeof(TResponse));
        }

        public Task<TResponse> SendAsync<TResponse>(IAsyncRequest<TResponse> request)
        {
            return (Task<TResponse>)HandleSingle(typeof(IAsyncRequestHandler<,>), request, typeof(TResponse));
        }

        public Task<TResponse> SendAsync<TResponse>(ICancellableAsyncRequest<TResponse> request, CancellationToken cancellationToken)
        {
            return (Task<TResponse>)HandleSingle(typeof(ICancellableAsyncRequestHandler<,>), request, typeof(TResponse), cancellationToken);
        }

        public void Publish(INotification notification)
        {
            foreach (var handler in HandlersFor(typeof(INotificationHandler<>), notification, out var handlerType))
            {
                Invoke(handlerType, handler, notification);
            }
        }

        /// <summary>
        /// This stub awaits each handler before starting the next, while MediatR 2.x starts every
        /// handler and awaits them together with Task.WhenAll.
        /// </summary>
        public async Task PublishAsync(IAsyncNotification notification)
        {
            foreach (var handler in HandlersFor(typeof(IAsyncNotificationHandler<>), notification, out var handlerType))
            {
                await (Task)Invoke(handlerType, handler, notification);
            }
        }

        public async Task PublishAsync(ICancellableAsyncNotification notification, CancellationToken cancellationToken)
        {
            foreach (var handler in HandlersFor(typeof(ICancellableAsyncNotificationHandler<>), notification, out var handlerType))
            {
                await (Task)Invoke(handlerType, handler, notification, cancellationToken);
            }
        }

        private object HandleSingle(Type openHandlerType, object request, Type responseType, params object[] extra)
        {
            var handlerType = openHandlerType.MakeGenericType(request.GetType(), responseType);
            // MediatR 2.x wraps any exception thrown by the factory in an
            // InvalidOperationException, but this stub lets such an exception through unchanged
            // and throws only when the factory returns null.
            var handler = _singleInstanceFactory(handlerType)
                ?? throw new InvalidOperationException($"No handler is registered for {request.GetType()}.");
            var args = new object[extra.Length + 1];
            args[0] = request;
            extra.CopyTo(args, 1);
            return Invoke(handlerType, handler, args);
        }

        private IEnumerable<object> HandlersFor(Type openHandlerType, object notification, out Type handlerType)
        {
            handlerType = openHandlerType.MakeGenericType(notification.GetType());
            return _multiInstanceFactory(handlerType);
        }

        /// <summary>
        /// Calls Handle through the handler interface, so explicit implementations work too; an
        /// exception from the handler reaches the caller as itself.
        /// </summary>
        private static object Invoke(Type handlerType, object handler, params object[] args)
        {
            try
            {
                return handlerType.GetMethod("Handle").Invoke(handler, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}

// Stands in for MediatR 2.x (not served: every served MediatR has another API), the part that the
// copy in 004/src/MediatR refers to but does not hold: the request/notification markers and Unit.
namespace MediatR
{
    /// <summary>
    /// A request answered synchronously with a TResponse.
    /// </summary>
    public interface IRequest<out TResponse> { }

    public interface IAsyncRequest<out TResponse> { }

    public interface ICancellableAsyncRequest<out TResponse> { }

    public interface INotification { }

    public interface IAsyncNotification { }

    public interface ICancellableAsyncNotification { }

    /// <summary>
    /// The response of a request that returns nothing; every Unit equals every other.
    /// </summary>
    public struct Unit
    {
        public static readonly Unit Default = new Unit();

        public override string ToString() => "()";
    }
}

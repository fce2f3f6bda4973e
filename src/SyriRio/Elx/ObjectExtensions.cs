/*
 * Helpers that run a delegate only when an object is of a given type, and that map a possibly null
 * value through a selector.
 */
using System;
using System.Threading.Tasks;

namespace SyriRio.Elx
{
    public static class ObjectExtensions
    {
        public static void ExecuteAs<T>(this object that, Action<T> execute)
        {
            if (that is T tthat)
            {
                execute(tthat);
            }
        }

        /// <summary>
        /// On a type mismatch the delegate is not called, and a task that has already completed is
        /// returned.
        /// </summary>
        public static Task ExecuteAsAsync<T>(this object that, Func<T, Task> execute) =>
            that is T tthat
                ? execute.Invoke(tthat)
                : Task.FromResult(false);

        /// <summary>
        /// For a non-nullable value type, source is never null, so the selector always runs.
        /// </summary>
        public static TResult IfNotNull<T, TResult>(this T source, Func<T, TResult> selector, TResult defaultValue = default) =>
            source is null
                ? defaultValue
                : selector(source);
    }
}

/*
 * Asynchronous get-or-add cache keyed by string, where the add function supplies the value as a
 * task.
 */
using System;
using System.Threading.Tasks;

namespace SyriRio.Elx
{
    public interface IAsyncCache
    {
        Task<T> GetOrAdd<T>(String key, Func<Task<T>> addFunc);
        /// <summary>
        /// This overload takes an explicit expiration for the entry. The first overload leaves
        /// expiration to the implementation.
        /// </summary>
        Task<T> GetOrAdd<T>(String key, Func<Task<T>> addFunc, TimeSpan expiration);
    }
}

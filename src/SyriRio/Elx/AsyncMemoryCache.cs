using System;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace SyriRio.Elx
{
    /// <summary>
    /// Caches the Task rather than its result, so concurrent callers share one pending lookup. The
    /// check and the Set are not atomic, so a race can run addFunc twice. A faulted or cancelled
    /// task is replaced by the next lookup.
    /// </summary>
    public class AsyncMemoryCache : IAsyncCache
    {
        private readonly MemoryCache _internalCache;
        public AsyncMemoryCache()
        {
            _internalCache = MemoryCache.Default;
        }
        public Task<T> GetOrAdd<T>(string key, Func<Task<T>> addFunc)
        {
            var result = _internalCache[key] as Task<T>;
            if (result == null || result.IsFaulted || result.IsCanceled)
            {
                result = addFunc();
                // An empty policy means no expiry; the entry stays until the cache evicts it.
                _internalCache.Set(key, result, new CacheItemPolicy(), null);
            }

            return result;
        }

        public Task<T> GetOrAdd<T>(string key, Func<Task<T>> addFunc, TimeSpan expiration)
        {
            var result = _internalCache[key] as Task<T>;
            if (result == null || result.IsFaulted || result.IsCanceled)
            {
                result = addFunc();
                // This is an absolute expiry counted from when the entry is added, not a sliding
                // one.
                _internalCache.Set(key, result, DateTimeOffset.Now.Add(expiration),null);
            }

            return result;
        }
    }
}

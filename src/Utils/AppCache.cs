/*
 * Keeps values in the ASP.NET web cache of the current request, so a caller can fetch a value by
 * key and build it with a supplied delegate when the key is missing. Get and
 * GetWithAbsoluteExpiration read the cache, read it again under one shared lock, then call acquire
 * and store the result through Set or SetWithAbsoluteExpiration. Clear removes an entry by exact
 * key, and ClearItems removes every key that a predicate accepts.
 */
using System.Web;

namespace Utils {
    public class AppCache {
        /// <summary>
        /// One lock serves every key, so misses on different keys still run their acquire delegates
        /// one after another.
        /// </summary>
        private static readonly object _locker = new object();

        /// <summary>
        /// Returns the cached value for key, or builds it with acquire and caches it with a sliding
        /// window of cacheTime. Callers must use one T per key, because the stored object is cast
        /// back to T and another type throws InvalidCastException.
        /// </summary>
        public static T Get<T>(string key, System.TimeSpan cacheTime, System.Func<T> acquire) {
            try		{
                var cachedData = HttpContext.Current.Cache[key];

                if (cachedData == null)	{
					// The second read inside the lock stops two threads that both missed from each
					// calling acquire.
					lock (_locker) {
						cachedData = HttpContext.Current.Cache[key];
						if (cachedData == null)	{
							var result = acquire();
							Set(key, result, cacheTime);
							return  result;
						}
					}
                }
                return (T)cachedData;
            } 
            catch (System.NullReferenceException) when (HttpContext.Current == null) {
                // Reached when HttpContext.Current is null, as outside a request; the value is
                // then built on every call and never cached.
                return acquire();
            }
        }

        public static T GetWithAbsoluteExpiration<T>(string key, System.TimeSpan cacheTime, System.Func<T> acquire) {
            try		{
                var cachedData = HttpContext.Current.Cache[key];

                if (cachedData == null) {
                    lock (_locker) {
                        cachedData = HttpContext.Current.Cache[key];

                        if (cachedData == null)	{
                            var result = acquire();
                            SetWithAbsoluteExpiration(key, result, cacheTime);
                            return  result;
                        }
                    }
                }
                return (T)cachedData;
            }
            catch (System.NullReferenceException) when (HttpContext.Current == null) {
                return acquire();
            }
        }

        public static void Set(string key, object data, System.TimeSpan cacheTime) {
            // A null result is not stored, so Get calls acquire again on every later request for
            // that key.
            if (data == null) return;
            var context = HttpContext.Current;
            var cachedData = HttpContext.Current.Cache[key];

            if (cachedData != null) {
                context.Cache.Remove(key);
            }
            // The absolute expiration is DateTime.MaxValue and cacheTime is the sliding window.
            // With a 15-minute window, an item read every 10 minutes never expires.
            context.Cache.Insert(key, data, null, System.DateTime.MaxValue, cacheTime, System.Web.Caching.CacheItemPriority.Normal, null);
        }

        public static void SetWithAbsoluteExpiration(string key, object data, System.TimeSpan cacheTime) {
            if (data == null) return;
            var context = HttpContext.Current;
            var cachedData = HttpContext.Current.Cache[key];

            if (cachedData != null) {
                context.Cache.Remove(key);
            }
            // The item expires cacheTime after insertion no matter how often it is read, because
            // TimeSpan.Zero turns sliding expiration off.
            context.Cache.Insert(key, data, null, System.DateTime.UtcNow.Add(cacheTime), System.TimeSpan.Zero, System.Web.Caching.CacheItemPriority.Normal, null);
        }

        public static void Clear(string key) {
            var context = HttpContext.Current;
            var cachedData = HttpContext.Current.Cache[key];

            if (cachedData != null) {
                context.Cache.Remove(key);
            }
        }

        public static void ClearItems(System.Func<string, bool> getKey) {
            var context = HttpContext.Current;

            foreach (System.Collections.DictionaryEntry item in context.Cache)
            {
                // The predicate gets each key as a string; for example k =>
                // k.StartsWith("Formats") removes every key with that prefix.
                if (getKey(item.Key.ToString())) Clear(item.Key.ToString());
            }
        }
    }
}

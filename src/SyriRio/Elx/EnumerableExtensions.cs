/*
 * Extension helpers for sequences: set-membership checks, random shuffling, TimeSpan totals and
 * averages, emptiness tests and keeping the first item per key. Both public Shuffle overloads
 * check their arguments as soon as they are called. They then hand off to a lazy iterator, so the
 * source is only read when enumeration begins. The overload without a generator uses one shared
 * static Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyriRio.Elx
{
    public static class EnumerableExtensions
    {
        private static readonly Random Generator = new Random();

        public static bool ContainsAll<T>(this IEnumerable<T> source, params T[] items)
        {
            // Uses set semantics through Except, so duplicates in items count once; an empty items
            // array is treated as contained in any source.
            if (!items.Any())
                return true;

            return !items.Except(source).Any();
        }

        /// <summary>
        /// An empty items array also returns true here, not false.
        /// </summary>
        public static bool ContainsAny<T>(this IEnumerable<T> source, params T[] items) =>
            !items.Any() || items.Intersect(source).Any();

        public static IEnumerable<TSource> Shuffle<TSource>(this IEnumerable<TSource> source) =>
            source == null ? throw new ArgumentNullException("source") : source.Shuffle(Generator);

        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, Random generator) =>
            source == null ? throw new ArgumentNullException(nameof(source)) :
            generator == null ? throw new ArgumentNullException(nameof(generator)) :
            source.ShuffleIterator(generator);

        private static IEnumerable<T> ShuffleIterator<T>(this IEnumerable<T> source, Random rng)
        {
            // The source is copied once, so the caller's collection is never reordered and a lazy
            // source is read in full before the first item is yielded.
            var buffer = source.ToList();
            for (var i = 0; i < buffer.Count; i++)
            {
                // This is a Fisher–Yates shuffle that yields as it goes. For [a,b,c], i=0 may pick
                // j=2 and yield c, then buffer[2] takes a, leaving [a,b,a]. Slots before i are
                // never read again.
                var j = rng.Next(i, buffer.Count);
                yield return buffer[j];
                buffer[j] = buffer[i];
            }
        }

        /// <summary>
        /// Enumerable.Average throws on an empty sequence. Convert.ToInt64 rounds half to even, so
        /// 1 and 2 ticks average to 1.5 and become 2.
        /// </summary>
        public static TimeSpan Average(this IEnumerable<TimeSpan> list) =>
            new TimeSpan(Convert.ToInt64(list.Average(timeSpan => timeSpan.Ticks)));

        public static TimeSpan Sum(this IEnumerable<TimeSpan> list) =>
            new TimeSpan(Convert.ToInt64(list.Sum(timeSpan => timeSpan.Ticks)));

        public static bool NullOrEmpty<T>(this IEnumerable<T> list) =>
            list == null || !list.Any();

        public static IEnumerable<T> ToEnumerable<T>(this T instance) =>
            new[] { instance }.AsEnumerable();

        /// <summary>
        /// Unlike NullOrEmpty, this throws when list is null.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> list) =>
            !list.Any();

        /// <summary>
        /// Keeps the first item for each key, in the source order.
        /// </summary>
        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) =>
            source.DistinctBy(keySelector);
    }
}

/*
 * Wraps a non-blank string key for event tags, with a shared Category instance. Equality, hashing
 * and ordering all use the raw string, compared ordinally.
 */
using System;

namespace SyriRio.Elx
{
    public class EventTagKey : ValueObject<EventTagKey>, IComparable<EventTagKey>
    {
        private readonly string _key;
        public static readonly EventTagKey Category = new EventTagKey("EventCategory");

        private EventTagKey(string key)
        {
            _key = key;
        }

        /// <summary>
        /// Blank input throws. The text "EventCategory" always returns the shared Category
        /// instance, and any other text gets a new object.
        /// </summary>
        public static EventTagKey From(string key) =>
            string.IsNullOrWhiteSpace(key)
                ? throw new ArgumentNullException(nameof(key), "Event tag key can not be null or empty")
                : key == Category._key
                    ? Category
                    : new EventTagKey(key);

        protected override bool EqualsCore(EventTagKey other) =>
            string.Equals(_key, other._key);

        protected override int GetHashCodeCore() =>
            _key.GetHashCode();

        public override string ToString() =>
            _key;

        /// <summary>
        /// A null key converts to the empty string rather than null.
        /// </summary>
        public static implicit operator string(EventTagKey eventTagKey) =>
            eventTagKey?._key ?? string.Empty;

        /// <summary>
        /// Null sorts first. Equal keys give 0 before the ordinal compare runs.
        /// </summary>
        public int CompareTo(EventTagKey other) =>
            other is null
                ? 1
                : this == other
                    ? 0
                    : string.Compare(_key, other._key, StringComparison.Ordinal);
    }
}

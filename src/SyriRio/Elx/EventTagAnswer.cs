/*
 * Holds one answer for an event tag key. A null, empty or whitespace answer is normalised to the
 * shared empty string, so IsEmpty can test by equality. Answers sort by key first and then by the
 * answer text.
 */
using System;
using System.Diagnostics;

namespace SyriRio.Elx
{
    [DebuggerDisplay("{Key}: {Answer}")]
    public class EventTagAnswer : ValueObject<EventTagAnswer>, IComparable<EventTagAnswer>
    {
        /// <summary>
        /// Every empty answer holds this same value, so a whitespace answer such as "  " is stored
        /// as "".
        /// </summary>
        private static readonly string EmptyAnswer = string.Empty;

        public EventTagKey Key { get; }
        public string Answer { get; }

        private EventTagAnswer(EventTagKey key, string answer)
        {
            Key = key;
            Answer = answer;
        }

        public bool IsEmpty() =>
            Answer == EmptyAnswer;

        public static EventTagAnswer Empty(EventTagKey key) =>
            key == null
                ? throw new ArgumentNullException(nameof(key), "Event tag key must not be null")
                : new EventTagAnswer(key, EmptyAnswer);

        /// <summary>
        /// Blank answers go through Empty, which also rejects a null key; a non-blank answer with a
        /// null key is not checked here.
        /// </summary>
        public static EventTagAnswer From(EventTagKey key, string answer) =>
            string.IsNullOrWhiteSpace(answer)
                ? Empty(key)
                : new EventTagAnswer(key, answer);

        protected override bool EqualsCore(EventTagAnswer other) =>
            Key == other.Key && Answer == other.Answer;

        protected override int GetHashCodeCore() =>
            Key.GetHashCode() ^ Answer.GetHashCode();

        /// <summary>
        /// Lets an answer be passed where a key is expected; a null answer throws instead of
        /// converting to null.
        /// </summary>
        public static implicit operator EventTagKey(EventTagAnswer eventTagAnswer) =>
            eventTagAnswer == null
                ? throw new ArgumentNullException(nameof(eventTagAnswer), "Event tag answer must not be null")
                : eventTagAnswer.Key;

        /// <summary>
        /// A null other sorts before this one. Equal keys fall back to an ordinal compare of the
        /// answers, so "B" sorts before "a".
        /// </summary>
        public int CompareTo(EventTagAnswer other) =>
            other is null
                ? 1
                : ReferenceEquals(this, other)
                    ? 0
                    : Key == other.Key
                        ? string.Compare(Answer, other.Answer, StringComparison.Ordinal)
                        : Key.CompareTo(other.Key);
    }
}

/*
 * Describes a question that asks for an event tag answer. It has two kinds: free input with a
 * validation rule, and a pick list of choices. Equality and hashing on the base type use only the
 * key, so questions that share a key but differ in prompt or SortIndex are equal. Both factories
 * build the key with EventTagKey.From, which throws on a blank key.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SyriRio.Elx.Enumerations;

namespace SyriRio.Elx
{
    [DebuggerDisplay("{Key} SortIndex = {SortIndex}")]
    public class EventTagQuestion : ValueObject<EventTagQuestion>
    {
        public EventTagKey Key { get; }
        public string Prompt { get; }
        public int SortIndex { get; }

        protected EventTagQuestion(EventTagKey key, string prompt, int sortIndex)
        {
            Key = key;
            Prompt = prompt;
            SortIndex = sortIndex;
        }

        /// <summary>
        /// Prompt and SortIndex are left out of equality on purpose of the key alone, so a set of
        /// questions holds at most one per key.
        /// </summary>
        protected override bool EqualsCore(EventTagQuestion other) =>
            Key.Equals(other.Key);

        protected override int GetHashCodeCore() =>
            Key.GetHashCode();
    }

    public class EventTagQuestionInput : EventTagQuestion
    {
        public EventTagAnswerValidation Validation { get; }

        private EventTagQuestionInput(EventTagKey key, string prompt, int sortIndex, EventTagAnswerValidation validation) :
            base(key, prompt, sortIndex)
        {
            Validation = validation;
        }

        public static EventTagQuestionInput From(string key, string prompt, int sortIndex, EventTagAnswerValidation validation) =>
            new EventTagQuestionInput(EventTagKey.From(key), prompt, sortIndex, validation);
    }

    [DebuggerDisplay("{Key}")]
    public class EventTagQuestionList : EventTagQuestion
    {
        public IEnumerable<string> PossibleAnswers { get; }

        private EventTagQuestionList(EventTagKey key, string prompt, int sortIndex, IEnumerable<string> possibleAnswers)
            : base(key, prompt, sortIndex)
        {
            PossibleAnswers = possibleAnswers;
        }

        public static EventTagQuestionList From(string key, string prompt, int sortIndex, IEnumerable<string> possibleAnswers)
        {
            // ToList copies the choices, so the caller's sequence is not changed. A null
            // possibleAnswers throws here.
            var list = possibleAnswers.ToList();
            // A blank first choice is always added. ["Yes","No"] becomes ["","Yes","No"].
            list.Insert(0, string.Empty);
            return new EventTagQuestionList(EventTagKey.From(key), prompt, sortIndex, list);
        }
    }
}

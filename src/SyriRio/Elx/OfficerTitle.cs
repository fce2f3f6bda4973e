/*
 * Wraps an officer's title, with a shared Empty value that From returns for blank input. The title
 * converts implicitly to its raw string. Both the Empty check and the parsing rely on that
 * conversion when they compare against Empty. Ordering is ordinal on the raw text.
 */
using System;
using System.Linq;

namespace SyriRio.Elx
{
    public class OfficerTitle : ValueObject<OfficerTitle>, IComparable<OfficerTitle>
    {
        public static readonly OfficerTitle Empty = new OfficerTitle(string.Empty);

        private readonly string _officerTitle;

        private OfficerTitle(string officerTitle)
        {
            _officerTitle = officerTitle;
        }

        /// <summary>
        /// The | operator evaluates both sides. Comparing with Empty converts it to its string, "",
        /// ignoring case, so any blank title maps to the shared Empty instance.
        /// </summary>
        public static OfficerTitle From(string officerTitle) =>
            string.IsNullOrWhiteSpace(officerTitle) | string.Equals(officerTitle, Empty, StringComparison.InvariantCultureIgnoreCase)
                ? Empty
                : new OfficerTitle(officerTitle);

        /// <summary>
        /// Empty is converted to its string here, so this is true whenever the stored text is "".
        /// </summary>
        public bool IsEmpty() =>
            Empty == _officerTitle;

        public override string ToString()
        {
            return _officerTitle;
        }

        protected override bool EqualsCore(OfficerTitle other) =>
            _officerTitle == other._officerTitle;

        protected override int GetHashCodeCore() =>
            _officerTitle.GetHashCode();

        /// <summary>
        /// Null sorts first; otherwise the titles compare ordinally, so "Chief" sorts before
        /// "chief".
        /// </summary>
        public int CompareTo(OfficerTitle other) =>
            other is null
                ? 1
                : this == other
                    ? 0
                    : string.Compare(_officerTitle, other._officerTitle, System.StringComparison.Ordinal);

        public static implicit operator string(OfficerTitle officerTitle) =>
            officerTitle._officerTitle;

        /// <summary>
        /// Each call shuffles the four choices and takes the first one.
        /// </summary>
        public static OfficerTitle CreateRandom() =>
            From(new[] { "Officer", "Sergent",  "Lieutenant", "Chief" }.Shuffle().First());
    }
}

/*
 * Splits an officer's display name into first and last parts. It has shared Empty and Unassigned
 * values. Parsing maps blank text to Empty and the word "unassigned" in any case to Unassigned.
 * Any text that does not split into exactly two space-separated parts is kept whole as the last
 * name. Ordering uses last name then first name, and equality compares both parts exactly.
 */
using System;
using System.Linq;

namespace SyriRio.Elx
{
    public class OfficerName : ValueObject<OfficerName>, IComparable<OfficerName>
    {
        /// <summary>
        /// Empty has both parts blank. Unassigned keeps its word in LastName, so From compares
        /// against LastName.
        /// </summary>
        public static readonly OfficerName Empty = new OfficerName(string.Empty, string.Empty);
        public static readonly OfficerName Unassigned = new OfficerName(string.Empty, "Unassigned");

        public string FirstName { get; }
        public string LastName { get; }

        private OfficerName(string firstName, string lastName)
        {
            FirstName = firstName;
            LastName = lastName;
        }

        public static OfficerName From(string officerName)
        {
            if (string.IsNullOrWhiteSpace(officerName))
            {
                return Empty;
            }

            if (string.Equals(Unassigned.LastName, officerName.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return Unassigned;
            }

            // "Jane Doe" gives first "Jane" and last "Doe". "Mary Ann Doe" has three parts and is
            // stored whole as the last name. "Jane  Doe" also does, because the double space makes
            // an empty middle part.
            var officerNameParts = officerName.Split(' ');
            return officerNameParts.Length == 2
                ? new OfficerName(officerNameParts[0], officerNameParts[1])
                : new OfficerName(string.Empty, officerName);
        }

        public static OfficerName From(string first, string last) =>
            new OfficerName(first, last);

        /// <summary>
        /// A null name falls back to Empty, which then converts through this same operator to a
        /// single space " ".
        /// </summary>
        public static implicit operator string(OfficerName officerName) =>
            officerName?.ToString() ?? Empty;

        /// <summary>
        /// Compares the joined last+first text with invariant-culture rules, so "Doe"+"Jane" is
        /// compared as "DoeJane".
        /// </summary>
        public int CompareTo(OfficerName other) =>
            string.Compare(LastName + FirstName, other.LastName + other.FirstName, StringComparison.InvariantCulture);

        /// <summary>
        /// Unassigned prints as " Unassigned" with a leading space; From takes it with or without
        /// the space.
        /// </summary>
        public override string ToString() =>
            FirstName + " " + LastName;

        protected override bool EqualsCore(OfficerName other) =>
            string.Equals(FirstName, other.FirstName) && string.Equals(LastName, other.LastName);

        protected override int GetHashCodeCore() =>
            FirstName.GetHashCode() ^ LastName.GetHashCode();

        public static OfficerName CreateRandom()
        {
            var firstNames = new[] { "John", "Bob", "James", "Olivia", "Victoria" };
            var lastNames = new[] { "Smith", "Brown", "Johnson", "Jones" };

            // Each call shuffles both arrays afresh and takes their first items.
            return From(firstNames.Shuffle().First(), lastNames.Shuffle().First());
        }
    }
}

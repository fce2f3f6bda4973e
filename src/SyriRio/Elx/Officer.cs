/*
 * An officer value object combines an id, name, badge number and title. Equality and hashing use
 * only OfficerId, so two officers with the same id but different names are equal. Callers build
 * instances through From. The id-based overload maps the Empty id to the shared Empty officer and
 * an unknown id to the Unassigned name. The raw-value overload parses each part and then delegates
 * to it. The private constructor rejects any null part.
 */
using System;

namespace SyriRio.Elx
{
    public class Officer : ValueObject<Officer>, IComparable<Officer>
    {
        /// <summary>
        /// Shared instance for "no officer"; From returns this same object whenever the id equals
        /// OfficerId.Empty.
        /// </summary>
        public static readonly Officer Empty = new Officer(OfficerId.Empty, OfficerName.Unassigned, BadgeNumber.Empty, OfficerTitle.Empty);

        public OfficerId OfficerId { get; }
        public OfficerName Name { get; }
        public BadgeNumber BadgeNumber { get; }
        public OfficerTitle Title { get; }

        /// <summary>
        /// Computed on each read from the id, so it cannot disagree with OfficerId.
        /// </summary>
        public DepartmentId DepartmentId => OfficerId.ToDepartmentId();

        private Officer(OfficerId officerId, OfficerName name, BadgeNumber badgeNumber, OfficerTitle title)
        {
            if (officerId == null)
            {
                throw new ArgumentNullException(nameof(officerId), "OfficerId must not be null");
            }

            if (name == null)
            {
                throw new ArgumentNullException(nameof(name),"Officer name must not be null");
            }

            if (badgeNumber == null)
            {
                throw new ArgumentNullException(nameof(badgeNumber),"Badge number must not be null");
            }

            if (title == null)
            {
                throw new ArgumentNullException(nameof(title),"Title must not be null");
            }

            OfficerId = officerId;
            Name = name;
            BadgeNumber = badgeNumber;
            Title = title;
        }

        /// <summary>
        /// The Empty id is checked first. An unknown id keeps its badge and title but always gets
        /// the Unassigned name, whatever name is passed.
        /// </summary>
        public static Officer From(OfficerId officerId, OfficerName name, BadgeNumber badgeNumber, OfficerTitle title) =>
            officerId == OfficerId.Empty
                ? Empty
                : officerId.IsUnknown
                    ? new Officer(officerId, OfficerName.Unassigned, badgeNumber, title)
                    : new Officer(officerId, name, badgeNumber, title);

        /// <summary>
        /// The title is always Empty on this path. The badge number and name are parsed from raw
        /// strings, so a blank name becomes OfficerName.Empty.
        /// </summary>
        public static Officer From(int officerId, Guid departmentId, string officerName, string officerBadgeNumber = null)
        {
            var officerIdParsed = OfficerId.From(officerId, DepartmentId.From(departmentId));
            var officerNameParsed = OfficerName.From(officerName);
            var officerBadgeNumberParsed = BadgeNumber.From(officerBadgeNumber);
            return From(officerIdParsed, officerNameParsed, officerBadgeNumberParsed, OfficerTitle.Empty);
        }

        public bool IsLocal(DepartmentId localDepartmentId) =>
            OfficerId.IsLocal(localDepartmentId);

        public bool IsForeign(DepartmentId localDepartmentId) =>
            OfficerId.IsForeign(localDepartmentId);

        public bool IsUnassigned => this == Officer.Empty;

        /// <summary>
        /// The same id gives 0. Otherwise the order comes from the names, so two different officers
        /// with identical names also compare as 0.
        /// </summary>
        public int CompareTo(Officer other) =>
            this.EqualsCore(other) ? 0 : this.Name.CompareTo(other.Name);

        /// <summary>
        /// Gives "title first last" with the outer spaces trimmed. Unassigned with an empty title
        /// gives "  Unassigned", which trims to "Unassigned".
        /// </summary>
        public override string ToString() =>
            OfficerNameFormatter.RepositoryFormat(Name.LastName, Name.FirstName, Title);

        public static implicit operator string(Officer officer) =>
            officer.ToString();

        public static Officer CreateRandom() =>
            From(SyriRio.Elx.OfficerId.CreateRandom(), OfficerName.CreateRandom(), SyriRio.Elx.BadgeNumber.CreateRandom(), OfficerTitle.Empty);

        protected override bool EqualsCore(Officer other) =>
            other.OfficerId == OfficerId;

        /// <summary>
        /// The hash uses only OfficerId, to match EqualsCore.
        /// </summary>
        protected override int GetHashCodeCore() =>
            OfficerId.GetHashCode() ^ 237;
    }
}

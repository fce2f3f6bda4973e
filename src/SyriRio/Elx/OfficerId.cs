/*
 * Pairs a non-negative officer number with a department to form an officer identity. From hands
 * back the shared Empty instance for officer 0 in the empty department and builds a new instance
 * otherwise. Equality and hashing use both the number and the department, while ordering and
 * ToString use only the number. IsForeign and IsLocal test the stored department against a local
 * department that must not be empty.
 */
using System;
using System.Diagnostics;

namespace SyriRio.Elx
{
    [DebuggerDisplay("OfficerId {ToString()}")]
    public class OfficerId : IComparable<OfficerId>, IEquatable<OfficerId>
    {
        /// <summary>
        /// Built through the constructor, which accepts officer 0, so this instance reports
        /// IsUnknown.
        /// </summary>
        public static OfficerId Empty = new OfficerId(default(int), DepartmentId.Empty);

        private readonly int _officerId;
        private readonly DepartmentId _departmentId;

        protected OfficerId(int officerId, DepartmentId departmentId)
        {
            // Zero passes this check and marks an unknown officer; only negative numbers are
            // rejected.
            if (officerId < 0)
            {
                throw new ArgumentOutOfRangeException("officerId", officerId, "Officer Id must be positive");
            }

            if (departmentId == null)
            {
                throw new ArgumentNullException("departmentId", "Department Id must not be null");
            }

            _officerId = officerId;
            _departmentId = departmentId;
        }

        public static OfficerId From(int officerId, DepartmentId departmentId)
        {
            // Only the exact pair of 0 and DepartmentId.Empty returns the shared instance; 0 with
            // any other department gets a new object.
            if (officerId == 0 && departmentId == DepartmentId.Empty)
            {
                return Empty;
            }
            return new OfficerId(officerId, departmentId);
        }

        public DepartmentId ToDepartmentId()
        {
            return _departmentId;
        }

        public bool IsUnknown
        {
            get { return _officerId == 0; }
        }

        public bool IsForeign(DepartmentId localDepartmentId)
        {
            if (localDepartmentId == DepartmentId.Empty)
            {
                // An empty local department is rejected rather than treated as a match, so IsLocal
                // throws in this case too.
                throw new ArgumentOutOfRangeException("localDepartmentId", localDepartmentId, "Local DepartmentId must not be empty");
            }

            return _departmentId != localDepartmentId;
        }

        public bool IsLocal(DepartmentId localDepartmentId)
        {
            return !IsForeign(localDepartmentId);
        }

        public bool Equals(OfficerId other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            return _officerId == other._officerId && _departmentId.Equals(other._departmentId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((OfficerId)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // For officer 5, the left operand is 1985, which is then XORed with the
                // department's hash.
                return (_officerId * 397) ^ _departmentId.GetHashCode();
            }
        }

        public static bool operator ==(OfficerId left, OfficerId right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(OfficerId left, OfficerId right)
        {
            return !Equals(left, right);
        }

        public static implicit operator int(OfficerId officerId)
        {
            // The department is dropped in this conversion, and a null OfficerId throws
            // NullReferenceException.
            return officerId._officerId;
        }

        public int CompareTo(OfficerId other)
        {
            // Officers from different departments with the same number compare as 0 here, even
            // though Equals returns false for them.
            return _officerId.CompareTo(other._officerId);
        }

        public override string ToString()
        {
            return _officerId.ToString();
        }

        public static OfficerId CreateRandom()
        {
            // Next(1, 1000) yields 1 to 999, so a random id is never unknown.
            return From(new Random().Next(1, 1000), DepartmentId.CreateRandom());
        }
    }
}

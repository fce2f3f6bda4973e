/*
 * Wraps a department name string in its own type and converts implicitly to and from string. A
 * null on either side of a conversion becomes the shared Empty instance or its empty Value.
 */
using System;

namespace SyriRio.Elx.Configuration
{
	public class DepartmentName : StringEquivalent<DepartmentName>
	{
		public static readonly DepartmentName Empty = new DepartmentName(string.Empty);

		public DepartmentName(string value) : base(value)
		{
		}

		public static implicit operator DepartmentName(string value)
		{
			return value == null ? Empty : new DepartmentName(value);
		}

		public static implicit operator string(DepartmentName departmentName)
		{
			return departmentName == null ? Empty.Value : departmentName.Value;
		}

		public override bool Equals(string other)
		{
			// A null string never matches. Otherwise "Patrol" and "PATROL" are equal, because the
			// ordinal comparison ignores case.
			return other != null && Value.Equals(other, StringComparison.OrdinalIgnoreCase);
		}
	}
}

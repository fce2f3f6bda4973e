/*
 * Wraps a department identifier string in its own type. Implicit conversions to and from string
 * turn null into the shared Empty instance, so neither direction yields null, and comparison with
 * a string ignores case.
 */
using System;

namespace SyriRio.Elx.Configuration
{
	public class DepartmentId : StringEquivalent<DepartmentId>
	{
		public static readonly DepartmentId Empty = new DepartmentId(string.Empty);

		public DepartmentId(string value) : base(value)
		{
		}

		public static implicit operator DepartmentId(string value)
		{
			return value == null ? Empty : new DepartmentId(value);
		}

		public static implicit operator string(DepartmentId departmentId)
		{
			return departmentId == null ? Empty.Value : departmentId.Value;
		}

		public override bool Equals(string other)
		{
			return other != null && Value.Equals(other, StringComparison.OrdinalIgnoreCase);
		}
	}
}

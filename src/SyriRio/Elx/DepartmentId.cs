/*
 * Wraps a department GUID as a sealed value object compared by its GUID, with Empty and IsUnknown
 * standing for an unknown department.
 */
using System;
using System.Diagnostics;

namespace SyriRio.Elx
{
	[DebuggerDisplay("DepartmentId {ToString()}")]
	public sealed class DepartmentId : ValueObject<DepartmentId>
	{
		readonly Guid _departmentId;
		public static DepartmentId Empty = new DepartmentId(Guid.Empty);
		public bool IsUnknown => this == Empty;

		DepartmentId(Guid departmentId)
		{
			_departmentId = departmentId;
		}

		public static DepartmentId From(Guid departmentId)
		{
			if (departmentId == Guid.Empty)
			{
				return Empty;
			}
			return new DepartmentId(departmentId);
		}

		/// <summary>
		/// Null and unparsable text both give Empty; any text that Guid.TryParse accepts, in any of
		/// its formats, gives a new instance.
		/// </summary>
		public static DepartmentId From(string departmentId)
		{
			if (Guid.TryParse(departmentId ?? string.Empty, out Guid id))
			{
				return new DepartmentId(id);
			}
			return Empty;
		}

		public static DepartmentId CreateRandom()
		{
			return From(Guid.NewGuid());
		}

		public override string ToString()
		{
			return _departmentId.ToString();
		}

		#region Equality Implementation

		protected override bool EqualsCore(DepartmentId other)
		{
			return _departmentId.Equals(other._departmentId);
		}
		protected override int GetHashCodeCore()
		{
			return _departmentId.GetHashCode();
		}
		#endregion Equality Implementation

		/// <summary>
		/// Lets a DepartmentId be passed wherever a Guid is expected without calling a member.
		/// </summary>
		public static implicit operator Guid(DepartmentId departmentId)
		{
			return departmentId._departmentId;
		}

	}
	}

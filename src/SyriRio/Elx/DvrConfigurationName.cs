/*
 * Names a DVR configuration as a value object compared by case-sensitive string equality, reusing
 * the shared Default instance for the exact name "Default".
 */
using System;

namespace SyriRio.Elx
{
	public class DvrConfigurationName : ValueObject<DvrConfigurationName>
	{
		public static readonly DvrConfigurationName Default = new DvrConfigurationName("Default");

		readonly string _name;

		DvrConfigurationName(string name)
		{
			_name = name;
		}

		public static DvrConfigurationName From(string name)
		{
			// Blank names, including whitespace-only ones, are rejected with ArgumentNullException
			// instead of being mapped to a fallback.
			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentNullException(nameof(name), "Configuration name must not be null or empty");
			if (name == Default._name)
				return Default;
			return new DvrConfigurationName(name);
		}

		#region Equality Implementation

		protected override bool EqualsCore(DvrConfigurationName other)
		{
			return _name == other._name;
		}

		protected override int GetHashCodeCore()
		{
			return _name.GetHashCode();
		}

		#endregion Equality Implementation

		/// <summary>
		/// A null reference converts to an empty string.
		/// </summary>
		public static implicit operator String(DvrConfigurationName name)
		{
			return name?._name ?? string.Empty;
		}
	}
}

/*
 * Defines the fixed set of choices for whether events must, may or may not be categorized, as a
 * Headspring enumeration with integer values 1 to 3.
 */
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	public class EventCategorizationPreference : Enumeration<EventCategorizationPreference>
	{
		public static readonly EventCategorizationPreference RequireCategorization = new EventCategorizationPreference(1, "Require event categorization");
		public static readonly EventCategorizationPreference AllowCategorization = new EventCategorizationPreference(2, "Allow event categorization");
		public static readonly EventCategorizationPreference DoNotAllowCategorization = new EventCategorizationPreference(3, "Do not allow event categorization");

		public static EventCategorizationPreference Default
		{
			// A setting with no stored choice falls back to this value, which permits
			// categorization without requiring it.
			get { return AllowCategorization; }
		}

		/// <summary>
		/// The constructor is private, so the three static fields are the only instances.
		/// </summary>
		private EventCategorizationPreference(int value, string displayName) : base(value, displayName)
		{
		}
	}
}

/*
 * Labels events with a category string on the StringEquivalent base; Create turns blank input into
 * the shared Uncategorized category.
 */
using System;

namespace SyriRio.Elx
{
	public class EventCategory : StringEquivalent<EventCategory>
	{
		protected EventCategory(string eventCategory) : base(eventCategory) { }

		public static readonly EventCategory Uncategorized = new EventCategory("UNCATEGORIZED");

		public bool IsUncategorized() { return this == Uncategorized; }

		public static implicit operator string(EventCategory eventCategory)
		{
			return eventCategory?.Value ?? string.Empty;
		}

		/// <summary>
		/// The comparison ignores case, so a category built from "dui" equals "DUI" here.
		/// </summary>
		public override bool Equals(string other)
		{
			return other != null && Value.Equals(other, StringComparison.OrdinalIgnoreCase);
		}

		public static EventCategory Create(string eventCategory)
		{
			if (!string.IsNullOrWhiteSpace(eventCategory))
			{
				return new EventCategory(eventCategory);
			}
			return Uncategorized;
		}

		public static EventCategory CreateRandom()
		{
			string[] categories = { "Traffic Violation", "Murder", "Arrest", "DUI", "Domestic Disturbance" };
			var random = new Random();
			// The upper bound is exclusive, so index runs from 0 to 4 over the five sample names.
			var index = random.Next(0, categories.Length);
			return new EventCategory(categories[index]);
		}
	}
}

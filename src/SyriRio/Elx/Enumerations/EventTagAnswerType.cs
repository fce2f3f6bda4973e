/*
 * Names the two ways a tag answer is entered: picked from a drop-down list or typed as text.
 */
using Headspring;
using System;

namespace SyriRio.Elx.Enumerations
{
	[Serializable]
	public class EventTagAnswerType : Enumeration<EventTagAnswerType>
	{
		public static readonly EventTagAnswerType DropDownList = new EventTagAnswerType(0, "Drop Down List");
		public static readonly EventTagAnswerType TextAnswer = new EventTagAnswerType(1, "Text Answer");

		/// <summary>
		/// The constructor is public, unlike most enumerations here.
		/// </summary>
		public EventTagAnswerType(int value, string displayName) : base(value, displayName)
		{
		}
	}
}

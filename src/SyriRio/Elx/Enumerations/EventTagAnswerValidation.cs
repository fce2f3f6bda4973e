/*
 * Lists the validation rules for typed tag answers and ties them to the answer type.
 */
using System;
using System.Linq;
using Headspring;

namespace SyriRio.Elx.Enumerations
{
	[Serializable]
	public class EventTagAnswerValidation : Enumeration<EventTagAnswerValidation>
	{
		public static readonly EventTagAnswerValidation None = new EventTagAnswerValidation(0, "None");
		public static readonly EventTagAnswerValidation AlphaNumeric = new EventTagAnswerValidation(1, "Alphanumeric");
		public static readonly EventTagAnswerValidation Numeric = new EventTagAnswerValidation(2, "Numeric");

		/// <summary>
		/// Holds the choices shown to users. It filters out None, leaving Alphanumeric and Numeric.
		/// </summary>
		public static EventTagAnswerValidation[] AllVisible => GetAll().Where(x => x != None).ToArray();

		public EventTagAnswerValidation(int value, string displayName) : base(value, displayName)
		{
		}

		public EventTagAnswerValidation WhenAnswerType(EventTagAnswerType answerType)
		{
			// Drop-down answers come from a fixed list, so they get no validation. Any other
			// answer type keeps the current rule.
			return answerType == EventTagAnswerType.DropDownList ? None : this;
		}
	}
}

/*
 * An error message with title, body, instruction and two button texts, plus the thirty inherited
 * Addon slots. Equality looks at ID only.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Telladex.Models.JSON
{
	public class ErrorMessage : Addon, IEquatable<ErrorMessage>
	{
		public int ID { get; set; }

		public string InstructionBody { get; set; }

		public string Body { get; set; }

		public string Title { get; set; }

		public string InstructionButton { get; set; }

		public string ButtonText1 { get; set; }

		public string ButtonText2 { get; set; }

		#region IEquatable<ErrorMessage> implementation

		/// <summary>
		/// Compares the integer IDs only, so two messages that both have ID 3 are equal even if
		/// their texts differ. A null other throws.
		/// </summary>
		public bool Equals(ErrorMessage other)
		{
			return this.ID.Equals (other.ID);
		}

		#endregion
	}
}

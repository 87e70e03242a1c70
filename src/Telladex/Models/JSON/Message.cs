/*
 * Text message with optional picture and GIF references, keyed by an integer ID.
 */
using System;

namespace Telladex.Models.JSON
{
	public class Message : Addon, IEquatable<Message>
	{
		public Message()
		{
		}

		public int ID { get; set; }
		public string Text { get; set; }
		public string Pic { get; set; }
		public string Gif { get; set; }

		/// <summary>
		/// Only ID decides equality. A null other throws NullReferenceException.
		/// </summary>
		public bool Equals(Message other)
		{
			return ID.Equals( other.ID );
		}
	}
}

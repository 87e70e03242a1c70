/*
 * Setting entry with title, picture and unit, keyed by a string ID.
 */
using System;

namespace Telladex.Models.JSON
{
	public class Setting : Addon, IEquatable<Setting>
	{
		public Setting()
		{
		}

		public string ID { get; set; }
		public string Title { get; set; }
		public string Pic { get; set; }
		public string Unit { get; set; }

		/// <summary>
		/// Matches on ID alone. A null ID here, or a null other, throws.
		/// </summary>
		public bool Equals(Setting other)
		{
			return ID.Equals( other.ID );
		}
	}
}

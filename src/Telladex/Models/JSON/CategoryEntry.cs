/*
 * Describes one entry within a category, with its variants, and defines equality by UUID alone.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Telladex.Models.JSON
{
	public class CategoryEntry : IEquatable<CategoryEntry>
	{
		public DateTime Timestamp { get; set; }

		public string ID { get; set; }

		public string Icon { get; set; }

		public string Title { get; set; }

		public string Icon_Full { get; set; }

		public string InAppTelladex { get; set; }

		public List<Variant> Variants { get; set; }

		public string UUID { get; set; }

		public string InAppBluetooth { get; set; }

		#region IEquatable<CategoryEntry> implementation

		/// <summary>
		/// Entries are equal when their UUID strings match exactly, by ordinal, case-sensitive
		/// comparison, whatever their title, ID or timestamp. Both this UUID and other must be
		/// non-null, or a NullReferenceException is thrown.
		/// </summary>
		public bool Equals(CategoryEntry other)
		{
			return this.UUID.Equals (other.UUID);
		}

		#endregion
	}
}

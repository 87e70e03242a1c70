/*
 * A category node: Subcategory nests child categories recursively with no depth limit here, and
 * Entries holds the category's own items.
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
	public class Category
	{
		public DateTime Timestamp { get; set; }

		public string Title { get; set; }

		public string Icon { get; set; }

		public List<Category> Subcategory { get; set; }

		public List<CategoryEntry> Entries { get; set; }

		public string UUID { get; set; }
	}
}

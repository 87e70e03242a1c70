/*
 * Holds five free-form string slots plus Body and Title. It does not derive from Addon, so it
 * shares nothing with Addon's thirty slots.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Telladex.Models.JSON
{
	public class FoodAddon
	{
		public string AdditionalField1 { get; set; }

		public string AdditionalField2 { get; set; }

		public string AdditionalField3 { get; set; }

		public string AdditionalField4 { get; set; }

		public string AdditionalField5 { get; set; }

		public string Body { get; set; }

		public string Title { get; set; }
	}
}

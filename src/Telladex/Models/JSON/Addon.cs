/*
 * Holds thirty numbered, free-form string properties and no logic of its own. ErrorMessage
 * inherits from it, so every error message carries these same thirty slots beside its own fields.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Telladex.Models.JSON
{
	public class Addon
	{
		/// <summary>
		/// Each slot is an independent auto-property that starts as null and stays null until
		/// assigned, so readers must handle a missing value.
		/// </summary>
		public string AdditionalField1 { get; set; }

		public string AdditionalField2 { get; set; }

		public string AdditionalField3 { get; set; }

		public string AdditionalField4 { get; set; }

		public string AdditionalField5 { get; set; }

		public string AdditionalField6 { get; set; }

		public string AdditionalField7 { get; set; }

		public string AdditionalField8 { get; set; }

		public string AdditionalField9 { get; set; }

		public string AdditionalField10 { get; set; }

		public string AdditionalField11 { get; set; }

		public string AdditionalField12 { get; set; }

		public string AdditionalField13 { get; set; }

		public string AdditionalField14 { get; set; }

		public string AdditionalField15 { get; set; }

		public string AdditionalField16 { get; set; }

		public string AdditionalField17 { get; set; }

		public string AdditionalField18 { get; set; }

		public string AdditionalField19 { get; set; }

		public string AdditionalField20 { get; set; }

		public string AdditionalField21 { get; set; }

		public string AdditionalField22 { get; set; }

		public string AdditionalField23 { get; set; }

		public string AdditionalField24 { get; set; }

		public string AdditionalField25 { get; set; }

		public string AdditionalField26 { get; set; }

		public string AdditionalField27 { get; set; }

		public string AdditionalField28 { get; set; }

		public string AdditionalField29 { get; set; }

		/// <summary>
		/// The numbering runs without gaps from 1 to 30. A slot added here is also inherited by
		/// every derived type, such as ErrorMessage.
		/// </summary>
		public string AdditionalField30 { get; set; }
	}
}

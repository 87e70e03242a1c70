/*
 * Plain data classes that mirror a JSON layout: each type holds only auto-properties and an empty
 * constructor, and several add an IEquatable comparison on a single key field.
 */
namespace Telladex.Models.JSON
{
	/// <summary>
	/// Carries one string per named key and nothing else. There is no validation, and any key that
	/// is never set stays null.
	/// </summary>
	public class Global : Addon
	{
		/// <summary>
		/// Empty parameterless constructor: every property starts null until it is assigned.
		/// </summary>
		public Global()
		{
		}

        public string DifferentFoodtypSmall { get; set; }
		public string DifferentFoodtypPasty { get; set; }
		public string SettingsButton { get; set; }	               
		public string LabelFoodtyp { get; set; }
		public string LangoptionsWindow { get; set; }		        
		public string DruckstufeDisplay { get; set; }
		public string BluetoothButton { get; set; }		
		public string SoundButton { get; set; }		
		public string PauseButton { get; set; }                      			
		public string NoSearchResultText { get; set; }
		public string CategoriesButton { get; set; }
		public string LabelPressurelevel { get; set; }
		public string TimerDoneDisplay { get; set; }        	
		public string DifferentFoodtypBig { get; set; }		
		public string BackButton { get; set; }		
		public string CancelButton { get; set; }		
		public string LabelAbdampf { get; set; }
		public string StartButton { get; set; }		
		/// <summary>
		/// Kept as a plain string rather than a Uri, so nothing here checks that it is well formed.
		/// </summary>
		public string LorriTorURL { get; set; }
		public string CookTimes_icon { get; set; }
		public string LorriTorButton { get; set; }
        public string SearchWindow { get; set; }
		public string DifferentFoodtypLiquid { get; set; }	        
		public string HomeButton { get; set; }		
		public string HelpButton { get; set; }		
		public string LabelSieve { get; set; }
		public string GoButton { get; set; }
		public string FreeTimerTitle { get; set; }
		public string StartTimerDisplay { get; set; }
        public string SchnittartWindow { get; set; }
		public string OkButton { get; set; } 
	}
}

/*
 * Holds the manual cooking temperature as Celsius text in the setting's Value and reads it back as
 * a number in Celsius or Fahrenheit; this class has no setter for it.
 */
using Telladex.Core.I18n;
using Telladex.Models;

namespace Telladex.Core.Settings
{
	/// <summary>
	/// Nahrungsmittel-Temperatur-Einstellung für den Manual-Modus.
	/// </summary>
	public class ManualTemperature:
		SettingKind
	{						
		#region Properties
		
		public float TemperatureCelsius {			
			get {	
				float res;
				
				// Parsing uses the current culture, so the decimal separator must match it;
				// unparsable text gives 0.
				if(float.TryParse(Value, out res)) {
					return res;	
				}
				else {
					return 0;	
				}
			}
		}
		
		public float TemperatureFahrenheit {			
			get {	
				float res;
				
				if(float.TryParse(Value, out res)) {
					return TemperatureUnit.CelsiusToFahrenheit(res);	
				}
				else {
					// Unparsable text gives 0 here too, not the Fahrenheit equivalent of 0 °C.
					return 0;	
				}
			}
		}
		
		#endregion
		
		#region C'tor
																
		public ManualTemperature(string value)
			: base(new System.Collections.Generic.KeyValuePair<string, string>(typeof(ManualTemperature).ToString(), value),					
				Title,
				Telladex.Core.CommonConsts.Images.Settings.TEMPERATURE)
		{									
		}
		
		#endregion		
		
		#region Getter
		
		static I18nString Title {
			get {			
				return new I18nString(Texts.CookSettings.Temperature, "Temperatur");
			}
		}
		
		#endregion
	}
}

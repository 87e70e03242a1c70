/*
 * Stores the manual cooking time in the setting's Value as whole seconds in text, for example 5400
 * for 90 minutes. Duration converts it back to a TimeSpan, and the implicit operator lets the
 * setting be used directly as a TimeSpan.
 */
using System;

using Telladex.Core.I18n;
using Telladex.Models;

namespace Telladex.Core.Settings
{
	/// <summary>
	/// Nahrungsmittel-Zeit-Einstellung für den Manual-Modus.
	/// </summary>
	public class ManualDuration: 
		SettingKind
	{						
		#region Properties
		
		public TimeSpan Duration {			
			get {	
				int res;
				
				// Text that is not an integer reads as a zero duration.
				if(int.TryParse(Value, out res)) {
					return TimeSpan.FromSeconds(res);				
				}
				else {					
					return new TimeSpan();
				}
			}
			set {
				TimeSpan duration;
				
                // Durations below one minute are raised to one minute, so 30 s is stored as "60";
                // fractional seconds are cut off, so 90.7 s becomes "90".
                if(value < new TimeSpan(0, 1, 0)) {
					duration = new TimeSpan(0, 1, 0);
				}
				else {
					duration = value;
				}
				
				Value = ((int) duration.TotalSeconds).ToString();
			}
		}		
		
		#endregion
		
		#region C'tor
																
		public ManualDuration(string value)
			: base(new System.Collections.Generic.KeyValuePair<string, string>(typeof(ManualDuration).ToString(), value),					
				Title,
				Telladex.Core.CommonConsts.Images.Settings.CLOCK)
		{									
		}
		
		#endregion
		
		#region Operator
		
		public static implicit operator TimeSpan(ManualDuration duration) {
			return duration.Duration;
		}			
		
		#endregion		
		
		#region Getter
		
		static I18nString Title {
			get {			
				return new I18nString(Texts.CookSettings.Time, "Garzeit");
			}
		}
		
		
		#endregion		
	}
}

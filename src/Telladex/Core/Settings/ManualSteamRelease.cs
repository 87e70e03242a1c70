/*
 * Offers the manual steam release as a choice among the slow, fast and passive Cooling modes.
 * Option keys are the enum's integer values as text, with localized labels and German fallbacks.
 * The implicit operator parses the stored key back into a Cooling value.
 */
using System.Collections.Generic;

using DM_Control;
using Telladex.Core.I18n;
using Telladex.Models;

namespace Telladex.Core.Settings
{
	/// <summary>
	/// Abdampf-Einstellung für den Manual-Modus.
	/// </summary>
	public class ManualSteamRelease:
		SettingKindDict
	{						
		#region Properties
		
		/// <summary>
		/// Rebuilt on each read; the keys must stay the integer form of Cooling so that the
		/// operator below can convert them back.
		/// </summary>
		static Dictionary<string, I18nString> SteamReleases
		{
			get {
				Dictionary<string, I18nString> res = new Dictionary<string, I18nString>();
				
				res.Add(((int) Cooling.slow).ToString(), 
					new I18nString(Texts.CookSettings.SteamReleases.Slow, "Langsam"));
				res.Add(((int) Cooling.fast).ToString(), 
							new I18nString(Texts.CookSettings.SteamReleases.Fast, "Schnell"));
				res.Add(((int) Cooling.passive).ToString(), 
							new I18nString(Texts.CookSettings.SteamReleases.Passive, "Passiv"));						
				
				return res;
			}					
		}		
		#endregion
		
		#region C'tor						
		
		public ManualSteamRelease(string value):
		base(SteamReleases,
			new KeyValuePair<string, string>(typeof(ManualSteamRelease).ToString(), value),					
				Title,
				Telladex.Core.CommonConsts.Images.Settings.STEAM_RELEASE)
		{						
		}
		
		#endregion
		
		#region Operator
		
		public static implicit operator DM_Control.Cooling(ManualSteamRelease release) {
			// int.Parse throws on text that is not an integer.
			return (Cooling) int.Parse(release.Value);
		}			
		
		
		#endregion		
		
		#region Getter
		
		static I18nString Title {
			get {			
				return new I18nString(Texts.CookSettings.SteamRelease, "Abdampfen");
			}
		}
		
		#endregion
	}
}

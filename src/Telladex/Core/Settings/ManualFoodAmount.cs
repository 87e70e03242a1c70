/*
 * Offers the manual food amount as a choice among four PotFilling levels. Each option key is the
 * enum's integer value written as text, paired with a localized label and a German fallback. The
 * base class receives these options together with the current value, and the implicit operator
 * turns the stored key back into a PotFilling.
 */
using System;
using System.Collections.Generic;

using DM_Control;
using Telladex.Core.I18n;
using Telladex.Models;

namespace Telladex.Core.Settings
{
	/// <summary>
	/// Nahrungsmittel-Menge-Einstellung für den Manual-Modus.
	/// </summary>
	public class ManualFoodAmount:
		SettingKindDict
	{						
		#region Properties
		
		/// <summary>
		/// A new dictionary is built on every read, so each caller gets its own copy.
		/// </summary>
		static Dictionary<string, I18nString> FoodAmounts
		{
			get {
				Dictionary<string, I18nString> res = new Dictionary<string, I18nString>();
				
				res.Add(((int) PotFilling.filling_min).ToString(), 
					new I18nString(Texts.CookSettings.FoodAmounts.Min, "Minimal"));
				res.Add(((int) PotFilling.filling_03).ToString(),
					new I18nString(Texts.CookSettings.FoodAmounts.OneThird, "1/3"));
				res.Add(((int) PotFilling.filling_05).ToString(), 
					new I18nString(Texts.CookSettings.FoodAmounts.Half, "1/2"));
				res.Add(((int) PotFilling.filling_07).ToString(),
					new I18nString(Texts.CookSettings.FoodAmounts.TwoThirds, "2/3"));
				
				return res;
			}					
		}		
		#endregion		
		
		#region C'tor	
														
		public ManualFoodAmount(string value):
		base(FoodAmounts,
									new System.Collections.Generic.KeyValuePair<string, string>(typeof(ManualFoodAmount).ToString(), value),					
				Title,
				Telladex.Core.CommonConsts.Images.Settings.FOOD_AMOUNT)
		{						
		}
		
		#endregion
		
		#region Operator
		
		public static implicit operator DM_Control.PotFilling(ManualFoodAmount amount) {
			// int.Parse throws if Value is not an integer string; any key taken from FoodAmounts
			// converts back to its enum member.
			return (DM_Control.PotFilling) int.Parse(amount.Value);
		}			
		
		#endregion		
		
		#region Getter
		
		static I18nString Title {
			get {			
				return new I18nString(Texts.CookSettings.FoodAmount, "Gargutmenge");
			}
		}		
		#endregion
	}
}

/*
 * Offers the manual sieve insert as a yes/no choice keyed by the text of true and false, with
 * localized labels; the implicit operator turns the stored value back into a bool.
 */
using System.Collections.Generic;

using DM_Control;
using Telladex.Core.I18n;
using Telladex.Models;

namespace Telladex.Core.Settings
{
	/// <summary>
	/// Sieve-Einstellung für den Manual-Modus.
	/// </summary>
	public class ManualSieve:
		SettingKindDict
	{				
		#region Properties
		
		static Dictionary<string, I18nString> SieveTypes
		{
			get {
				Dictionary<string, I18nString> res = new Dictionary<string, I18nString>();
				
                // bool.ToString gives "True" and "False", which bool.Parse reads back without
                // regard to case.
                res.Add(true.ToString(), 
					new I18nString(Texts.CookSettings.SieveUsages.With, "mit"));
				res.Add(false.ToString(), 
							new I18nString(Texts.CookSettings.SieveUsages.Without, "ohne"));																				
				return res;
			}					
		}
				
		#endregion
		
		#region C'tor
								
		public ManualSieve(string value):
		base(SieveTypes,
			new KeyValuePair<string, string>(typeof(ManualSieve).ToString(), value),					
				Title,
				Telladex.Core.CommonConsts.Images.Settings.SIEVE)
		{						
		}
		
		#endregion
		
		#region Operator
		
		public static implicit operator bool(ManualSieve sieve) {
			// Any value other than those two texts makes bool.Parse throw.
			return bool.Parse(sieve.Value);			
		}
		
		#endregion		
		
		#region Getter
		
		static I18nString Title {
			get {			
				return new I18nString(Texts.CookSettings.Sieve, "Siebeinsatz");
			}
		}
		
		
		#endregion		
	}
}

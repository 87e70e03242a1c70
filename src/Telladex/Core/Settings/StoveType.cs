/*
 * Offers the stove kind as a choice among glass ceramic, cast iron, gas and induction. Keys are
 * StoveKind integer values as text, with localized labels and German fallbacks. The implicit
 * operator parses the stored key back into a StoveKind. These are the same four kinds that
 * PrepareCookController.GetController maps to controllers.
 */
using System.Collections.Generic;

using DM_Control;
using Telladex.Core.I18n;
using Telladex.Models;

namespace Telladex.Core.Settings
{
	/// <summary>
	/// Herdart-Einstellung für den Manual-Modus.
	/// </summary>
	public class StoveType:
		SettingKindDict
	{				
		#region Properties
		
		/// <summary>
		/// Rebuilt on each read. A kind added here also needs a case in GetController, which
		/// returns null for any other value.
		/// </summary>
		static Dictionary<string, I18nString> StoveTypes
		{
			get {
				Dictionary<string, I18nString> res = new Dictionary<string, I18nString>();

                res.Add(((int)StoveKind.Glass_Ceramic).ToString(),
					new I18nString(Texts.General.GeneralSettings.StoveTypes.Ceramic, "Glaskeramik"));
				res.Add(((int) StoveKind.Cast_Iron).ToString(), 
							new I18nString(Texts.General.GeneralSettings.StoveTypes.CastIron, "Gusseisen"));
				res.Add(((int) StoveKind.Gas).ToString(), 
							new I18nString(Texts.General.GeneralSettings.StoveTypes.Gas, "Gas"));	
				res.Add(((int) StoveKind.Induction).ToString(), 
					new I18nString(Texts.General.GeneralSettings.StoveTypes.Induction, "Induktion"));	
				
				return res;
			}					
		}
		
		#endregion
		
		#region C'tor
								
		public StoveType(string value):
		base(StoveTypes,
			new KeyValuePair<string, string>(typeof(StoveType).ToString(), value),					
				Title,
				Telladex.Core.CommonConsts.Images.Settings.STOVETYPE)
		{						
		}
		
		#endregion
		
		#region Operator
		
		public static implicit operator DM_Control.StoveKind(StoveType sst) {
			// int.Parse throws if Value is not an integer string.
			return (StoveKind) int.Parse(sst.Value);			
		}
		
		#endregion		
		
		#region Getter
		
		static I18nString Title {
			get {			
				return new I18nString(Texts.General.GeneralSettings.StoveType, "Herdart");
			}
		}
				
		#endregion
	}
}

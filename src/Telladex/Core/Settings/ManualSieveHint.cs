/*
 * Shows a hint whose title depends on the repository's manual sieve setting: a minimum amount of
 * added water with the insert, and no extra liquid without it.
 */
using Telladex.Core.I18n;
using Telladex.DataAccess;
using Telladex.Models;

namespace Telladex.Core.Settings
{
	/// <summary>
	/// Siebeinsatz-Hinweis für den Manual-Modus.
	/// </summary>
	public class ManualSieveHint:
		SettingKind
	{						
		#region Properties
		
		/// <summary>
		/// The title is recomputed on every read, so the hint follows later changes to the sieve
		/// setting; values passed to the setter go to the base property.
		/// </summary>
		public override I18nString KindTitle {
			get {
				if((bool) TelladexRepository.Instance.ManualSieve) {
					return new I18nString(Texts.CookSettings.SieveUsages.WithHint, "Wasserzugabe min. 1 dl.");
				}
				else {
					return new I18nString(Texts.CookSettings.SieveUsages.WithoutHint, "keine zusätzliche Flüssigkeit");
				}
			}
			set {
				base.KindTitle = value;
			}
		}
		
		#endregion
		
		#region C'tor
		
		public ManualSieveHint(string value, I18nString title, string imgPath)
			: base(new System.Collections.Generic.KeyValuePair<string, string>(typeof(ManualSieveHint).ToString(), value),
			       title, imgPath)
		{
		}
		        
		
		#endregion
	}
}

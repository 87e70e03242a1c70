/*
 * A setting that stores the chosen food kind as the decimal string of a DM_Control.FoodKind value.
 * The base SettingKindDict receives the option dictionary, a pair keyed by this type's name, a
 * localized title and an image. Setting Value also writes the matching volume factor into
 * TelladexRepository.Instance.ManualVolumeFactor, and an implicit conversion turns the setting
 * back into a FoodKind.
 */
using System.Collections.Generic;
using Telladex.Models;
using Telladex.Core.I18n;
using Telladex.DataAccess;
using static Telladex.Core.I18n.Texts;
using Telladex.Core;

namespace Telladex.Core.Settings
{
	public class ManualFoodKind : SettingKindDict
	{
		public ManualFoodKind(string value) 
			: base(FoodStyles, new KeyValuePair<string, string>(typeof(ManualFoodKind).ToString(), value), Title, CommonConsts.Images.Settings.STYLE_OF_FOOD)
		{
		}

		/// <summary>
		/// Builds a new I18nString on every access; the lambda defers the localized lookup.
		/// </summary>
		static I18nString Title { get { return new I18nString(() => CookSettings.StyleOfFood(), "Gargutart"); } }

		public static implicit operator DM_Control.FoodKind(ManualFoodKind style)
		{
			// int.Parse throws FormatException on a non-numeric Value. Example: "2" converts to
			// big_pieces.
			return (DM_Control.FoodKind)int.Parse(style.Value);
		}

		public override string Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				// The raw value is stored first, and only a parseable value updates the factor. A
				// non-numeric string, or a number outside 0 to 3, leaves ManualVolumeFactor
				// unchanged.
				base.Value = value;
				int result;
				if (int.TryParse(base.Value, out result))
				{
					switch ((DM_Control.FoodKind)result)
					{
						// Example: value "3" parses to pasty and falls through to the shared
						// pasty/liquid factor.
						case DM_Control.FoodKind.big_pieces:
							TelladexRepository.Instance.ManualVolumeFactor.Value = CommonConsts.Misc.VOLUMEFACTOR_BIG_PIECES.ToString();
							break;
						case DM_Control.FoodKind.small_pieces:
							TelladexRepository.Instance.ManualVolumeFactor.Value = CommonConsts.Misc.VOLUMEFACTOR_SMALL_PIECES.ToString();
							break;
						case DM_Control.FoodKind.pasty:
						case DM_Control.FoodKind.liquid:
							TelladexRepository.Instance.ManualVolumeFactor.Value = CommonConsts.Misc.VOLUMEFACTOR_PASTY_LIQUID.ToString();
							break;
					}
				}
			}

		}

		static Dictionary<string, I18nString> FoodStyles
		{
			get
			{
				// The keys are the enum's integers as strings ("1", "2", "3", "0"), the same form
				// that Value parses. The dictionary is rebuilt on each access.
				Dictionary<string, I18nString> ret = new Dictionary<string, I18nString>();
				ret.Add(((int)(DM_Control.FoodKind.small_pieces)).ToString(), new I18nString(() => CookSettings.StyleOfFoods.SmallPieces(), "kleine Stücke"));
				ret.Add(((int)(DM_Control.FoodKind.big_pieces)).ToString(), new I18nString(() => CookSettings.StyleOfFoods.BigPieces(), "grosse Stücke"));
				ret.Add(((int)(DM_Control.FoodKind.pasty)).ToString(), new I18nString(() => CookSettings.StyleOfFoods.Pasty(), "breiig"));
				ret.Add(((int)(DM_Control.FoodKind.liquid)).ToString(), new I18nString(() => CookSettings.StyleOfFoods.Liquid(), "flüssig"));
				return ret;
			}
		}
	}
}

/*
 * Pot-size setting holding a PotSize integer as text, offered with three choices and convertible
 * back to PotSize.
 */
using DM_Control;
using Telladex.Models;
using System.Collections.Generic;

namespace Telladex.Core.Settings
{
  public class SettingPotSize : SettingKindDict
  {
    /// <summary>
    /// The key passed to the base is this class's full type name and the value is the given string.
    /// </summary>
    public SettingPotSize(string value) : base(Potsizes, new KeyValuePair<string, string>(typeof(SettingPotSize).ToString(), value), Title, CommonConsts.Images.Settings.STYLE_OF_FOOD) {}

    private static Telladex.Core.I18n.I18nString Title { get { return new Telladex.Core.I18n.I18nString(Telladex.Core.I18n.Texts.General.GeneralSettings.PanSize, "Topfgrösse"); } }
    #region implicit methods
    /// <summary>
    /// int.Parse throws on non-numeric text, while a number outside PotSize still converts without
    /// error.
    /// </summary>
    public static implicit operator PotSize (SettingPotSize cmps) { return (PotSize)int.Parse(cmps.Value); }
    #endregion
    #region intern
    public int PreferredAmountOfPersons
    {
      get
      {
        switch((PotSize)this)
        {
          case PotSize.DM22_4_L: return 2;
          case PotSize.DM22_6_L: return 4;
          case PotSize.DM22_8_L: return 6;
            default:             return 0;
        }
      }
    }
    private static Dictionary<string, Core.I18n.I18nString> Potsizes
    {
      get
      {
        // Built anew on each access; keys are the enum integers as text, matching what the
        // implicit conversion parses.
        Dictionary<string, Core.I18n.I18nString> potsizes = new Dictionary<string, Core.I18n.I18nString>();
        potsizes.Add(((int)PotSize.DM22_4_L).ToString(), new Core.I18n.I18nString(Core.I18n.Texts.General.GeneralSettings.PanSizeEntries.Size4L, "4l"));
        potsizes.Add(((int)PotSize.DM22_6_L).ToString(), new Core.I18n.I18nString(Core.I18n.Texts.General.GeneralSettings.PanSizeEntries.Size6L, "6l"));
        potsizes.Add(((int)PotSize.DM22_8_L).ToString(), new Core.I18n.I18nString(Core.I18n.Texts.General.GeneralSettings.PanSizeEntries.Size8L, "8l"));
        return potsizes;
      }
    }
    #endregion
  }
}

/*
 * Setting for the number of stove levels. Its choices are read by reflection from the localized
 * level entries, and the fixed list 4 to 20 is used only when those give nothing. Each key and its
 * label are the same number as text. The int conversion falls back to a default, and for a gas
 * stove the label is always "3".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;
using Telladex.Models;
using Telladex.DataAccess;

using DM_Control;

namespace Telladex.Core.Settings
{
    public class StoveLevels : SettingKindDict
    {
        public StoveLevels(string value)
            : base(StoveLevelsList, new KeyValuePair<string, string>(typeof(StoveLevels).ToString(), value), Title, CommonConsts.Images.Settings.STOVELEVELS)
        { }

        static I18nString Title
        {
            get { return new I18nString(() => General.GeneralSettings.StoveLevels(), "Herdstufen"); }
        }

        public static implicit operator int(StoveLevels ssl)
        {
            int result;
            // Any stored key that is not a number gives CommonConsts.DefaultSettings.STOVELEVELS
            // instead of throwing.
            return int.TryParse(ssl.Value, out result) ? result : CommonConsts.DefaultSettings.STOVELEVELS;
        }

        public override I18nString ValueTitle
        {
            get
            {
                // A gas stove always shows "3", but the stored key and the int conversion stay
                // unchanged.
                if ((StoveKind)TelladexRepository.Instance.StoveType == StoveKind.Gas)
                    return new I18nString("3");
                else
                    return base.ValueTitle;
            }
        }

        static Dictionary<string, I18nString> StoveLevelsList
        {
            get
            {
                Dictionary<string, I18nString> stoveLevels = new Dictionary<string, I18nString>();
                // Only properties whose names start with "AdditionalField" count; their values
                // become the choices, taken in the order GetProperties returns them.
                var items = Core.I18n.Texts.General.GeneralSettings.StoveLevelEntries().GetType().GetProperties().Where(x => x.Name.StartsWith("AdditionalField"));
                foreach (var item in items)
                {
                    var value = item.GetValue(Core.I18n.Texts.General.GeneralSettings.StoveLevelEntries());
                    // The first null or blank value ends the scan, so fields after a gap are
                    // ignored; for example values "4", "", "6" yield only "4".
                    if (value == null)
                        break;
                    string stringValue = value.ToString();
                    if (String.IsNullOrWhiteSpace(stringValue))
                        break;
                    // A value repeated in two fields makes Dictionary.Add throw.
                    stoveLevels.Add(stringValue, new I18nString(stringValue));
                }
                // If no usable field was found, the fixed list below is used, which has no 13, 15
                // or 17 to 19.
                if (stoveLevels.Keys.Count > 0)
                    return stoveLevels;

                Dictionary<string, I18nString> fixedLevels = new Dictionary<string, I18nString>();
                fixedLevels.Add("4", new I18nString("4"));
                fixedLevels.Add("5", new I18nString("5"));
                fixedLevels.Add("6", new I18nString("6"));
                fixedLevels.Add("7", new I18nString("7"));
                fixedLevels.Add("8", new I18nString("8"));
                fixedLevels.Add("9", new I18nString("9"));
                fixedLevels.Add("10", new I18nString("10"));
                fixedLevels.Add("11", new I18nString("11"));
                fixedLevels.Add("12", new I18nString("12"));
                fixedLevels.Add("14", new I18nString("14"));
                fixedLevels.Add("16", new I18nString("16"));
                fixedLevels.Add("20", new I18nString("20"));
                return fixedLevels;
            }
        }
    }
}

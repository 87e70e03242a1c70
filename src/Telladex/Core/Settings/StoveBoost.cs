/*
 * Yes/no setting for an extra power level, keyed by the text of true and false. The shown label
 * depends on the stove type held in TelladexRepository, while the bool conversion always reads the
 * stored key.
 */
using System.Collections.Generic;
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;
using Telladex.Models;
using Telladex.DataAccess;

using DM_Control;

namespace Telladex.Core.Settings
{
    public class StoveBoost : SettingKindDict
    {
        public StoveBoost(string value)
            : base(Boost, new KeyValuePair<string, string>(typeof(StoveBoost).ToString(), value), Title, CommonConsts.Images.Settings.STOVELEVELS)
        { }

        static I18nString Title
        {
            get { return new I18nString(() => General.GeneralSettings.BoostFunction(), "Zusätzliche Powerstufe"); }
        }

        public static implicit operator bool(StoveBoost ssb)
        {
            // bool.Parse accepts the "True" and "False" keys below, ignoring case, and throws on
            // any other text.
            return bool.Parse(ssb.Value);
        }

        public override I18nString ValueTitle
        {
            get
            {
                // For a gas stove the label is always "No", whatever key is stored; the bool
                // conversion above is not affected.
                if ((StoveKind)TelladexRepository.Instance.StoveType == StoveKind.Gas)
                {
                    return new I18nString(() => General.No(), "Nein");
                }
                else
                    return base.ValueTitle;
            }
        }

        static Dictionary<string, I18nString> Boost
        {
            get
            {
                Dictionary<string, I18nString> boost = new Dictionary<string, I18nString>
                {
                    {true.ToString(), new I18nString(() => General.Yes(), "Ja")},
                    {false.ToString(), new I18nString(() => General.No(), "Nein")}
                };
                return boost;
            }
        }
    }
}

/*
 * Language setting whose options come from the language entries in DuroLib's data, keyed by
 * language code with the entry title as label. The constructor subscribes to DuroLibChanged, and
 * each change rebuilds _dict so the choices follow newly loaded data.
 */
using System.Collections.Generic;
using Telladex.Core.I18n;
using Telladex.Models;

namespace Telladex.Core.Settings
{
    public class AppLanguage : SettingKindDict
    {
        public AppLanguage(string value)
            : base(Languages, new KeyValuePair<string, string>(typeof(AppLanguage).ToString(), value), Title, CommonConsts.Images.Settings.LANGUAGE)
        {
            DuroLib.Instance.DuroLibChanged += HandleDuroLibChanged;
        }

        void HandleDuroLibChanged(object sender, string e)
        {
            _dict = Languages;
        }

        static I18nString Title
        {
            get { return new I18nString(() => I18n.Texts.General.GeneralSettings.Language(), "Sprache"); }
        }

        static Dictionary<string, I18nString> Languages
        {
            get
            {
                Dictionary<string, I18nString> dict = new Dictionary<string, I18nString>();
                foreach (var entry in DuroLib.Instance.Root.Langentries)
                {
                    // Dictionary.Add throws if two entries share a Langcode.
                    dict.Add(entry.Langcode, new I18nString(entry.Title));
                }
                return dict;
            }
        }
    }
}

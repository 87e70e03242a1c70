/*
 * A yes/no setting whose value is bool.ToString() text, i.e. "True" or "False". The option
 * dictionary uses those same strings as keys with localized Yes/No labels. The implicit bool
 * conversion parses the value back, so the stored text must remain one of them.
 */
using System.Collections.Generic;
using Telladex.Models;
using Telladex.Core.I18n;
using Telladex.DataAccess;
using static Telladex.Core.I18n.Texts;
using Telladex.Core;

namespace Telladex.Core.Settings
{
    public class UsageStats : SettingKindDict
    {
        public UsageStats(string value)
            : base(AllowStats, new KeyValuePair<string, string>(typeof(UsageStats).ToString(), value), new I18nString("none"), "")
        {
        }

        public static implicit operator bool(UsageStats us)
        {
            // bool.Parse ignores case and surrounding whitespace but throws FormatException for
            // any other text.
            return bool.Parse(us.Value);  
        }

        static Dictionary<string, I18nString> AllowStats
        {
            get
            {
                Dictionary<string, I18nString> ret = new Dictionary<string, I18nString>();
                // true.ToString() is "True", matching what bool.Parse accepts.
                ret.Add(true.ToString(), new I18nString(() => General.Yes(), "Ja"));
                ret.Add(false.ToString(), new I18nString(() => General.No(), "Nein"));
                return ret;
            }
        }
    }
}

/*
 * Sound setting with two options, keyed by the integer value of NotifySoundKind as text, which the
 * implicit conversion turns back into the enum.
 */
using System.Collections.Generic;
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;
using Telladex.Models;

namespace Telladex.Core.Settings
{
    public class NotifySound : SettingKindDict
    {
        public NotifySound(string value)
            : base(NotifyKinds, new KeyValuePair<string, string>(typeof(NotifySound).ToString(), value), Title, CommonConsts.Images.Settings.TONE)
        { }

        static I18nString Title
        {
            get { return new I18nString(() => General.GeneralSettings.AlarmTone(), "Töne"); }
        }

        public static implicit operator NotifySoundKind(NotifySound ns)
        {
            // int.Parse throws on text that is not a number, and any parsed integer is cast even
            // if no enum member has that value.
            return (NotifySoundKind)int.Parse(ns.Value);
        }

        static Dictionary<string, I18nString> NotifyKinds
        {
            get
            {
                // Keys are built from the enum's integer values, so they must match what the
                // conversion above parses.
                Dictionary<string, I18nString> notifyKinds = new Dictionary<string, I18nString>
				{
					{((int)NotifySoundKind.NO_SOUND).ToString(), new I18nString(() => General.GeneralSettings.ToneKinds.None(), "Keine")},
                    {((int)NotifySoundKind.SOUND).ToString(), new I18nString(() => General.GeneralSettings.ToneKinds.CookInstructions(), "Bei Kochanweisungen")}
                };
                return notifyKinds;
            }
        }
    }
}

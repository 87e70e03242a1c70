/*
 * Altitude setting offering fixed steps in metres plus an automatic entry whose key is "-1". A
 * measured reading enters through SetMostAppropriate, which stores the nearest step, or through
 * SetAccurate, which keeps the reading rounded to ten metres and stores "-1". While "-1" is
 * stored, Value, ValueTitle and the int conversion report that kept number. CurrentSelectedSetting
 * instead compares the raw key, so it points at the automatic entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telladex.Models;
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;

namespace Telladex.Core.Settings
{
    public class Altitude : SettingKindDict
    {
        public static int AUTOMATIC_SETTING_INDEX = 0;

        /// <summary>
        /// Last rounded reading from SetAccurate, 0 until one arrives; it is shown only while the
        /// stored key is "-1".
        /// </summary>
        int _accurateAltitude = 0;

        public Altitude(string value)
            : base(Altitudes, new KeyValuePair<string, string>(typeof(Altitude).ToString(), value), Title, CommonConsts.Images.Settings.ALTITUDE)
        { }

        public void SetMostAppropriate(float altitude)
        {
            // Snaps a measured altitude to the nearest fixed step, for example 1240 becomes 1000
            // and 1300 becomes 1500. The "-1" automatic key is no step, so it is left out.
            List<KeyValuePair<string, I18nString>> keyValue = Altitudes.ToList();
            keyValue.RemoveAt(AUTOMATIC_SETTING_INDEX);
            List<int> intValue = new List<int>();
            foreach (var pair in keyValue)
            {
                intValue.Add(int.Parse(pair.Key));
            }
            // The comparison is strict, so on a tie the earlier step is kept, for example 1250
            // stays at 1000 rather than 1500.
            var minAltitude = intValue[0];
            foreach (var value in intValue)
            {
                if (Math.Abs(value - altitude) < Math.Abs(minAltitude - altitude))
                    minAltitude = value;
            }
            // Writing a step key here leaves automatic mode, so later reads of Value return this
            // step and not _accurateAltitude.
            Value = minAltitude.ToString();
        }

        public void SetAccurate(float altitude)
        {
            // Math.Round rounds halves to even, so 1237 gives 123.7, then 124 and 1240, while 1245
            // gives 124.5, then 124 and 1240.
            var convAltitude = (int)(Math.Round(altitude / 10) * 10);
            // If the rounded value equals the kept one, nothing is written, even when a fixed step
            // is currently stored.
            if (convAltitude != _accurateAltitude)
            {
                _accurateAltitude = convAltitude;
                Value = "-1";
            }
        }

        public override string Value
        {
            get
            {
                // "-1" marks automatic mode, so readers of Value get the kept altitude as text and
                // never the marker itself.
                if (base.Value == "-1")
                {
                    return _accurateAltitude.ToString();
                }
                return base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        public override I18nString ValueTitle
        {
            get
            {
                if (base.Value == "-1")
                {
                    return new I18nString(() => General.GeneralSettings.SeaLevelUnit(), "{0} m ü. M.", _accurateAltitude);
                }
                return base.ValueTitle;
            }
        }

        public override int CurrentSelectedSetting
        {
            get
            {
                int goodIndex = 0;
                foreach (KeyValuePair<string, I18nString> item in _dict)
                {
                    if (item.Key == base.Value)
                    {
                        return goodIndex;
                    }
                    goodIndex++;
                }
                // No key matched, so the last entry's index is returned, for example 7 for the
                // eight altitudes; an empty _dict gives -1.
                return goodIndex - 1;
            }
        }

        static I18nString Title
        {
            get { return new I18nString(() => General.GeneralSettings.SeaLevel(), "Meereshöhe"); }
        }

        public static implicit operator int(Altitude sa)
        {
            int result;
            // Reads the overridden Value, so automatic mode yields the kept altitude, and any text
            // that is not a number falls back to the default.
            return int.TryParse(sa.Value, out result) ? result : CommonConsts.DefaultSettings.ALTITUDE;
        }

        /// <summary>
        /// A new dictionary is built on each read, in the order listed, with "-1" first as
        /// SetMostAppropriate expects.
        /// </summary>
        static Dictionary<string, I18nString> Altitudes
        {
            get
            {
                Dictionary<string, I18nString> altitudes = new Dictionary<string, I18nString>
                {
                    {"-1", new I18nString(() => General.Automatic(), "Automatisch")},
                    {"0", new I18nString(() => General.GeneralSettings.SeaLevelUnit(), "{0} m ü. M.", 0)},
                    {"500", new I18nString(() => General.GeneralSettings.SeaLevelUnit(), "{0} m ü. M.", 500)},
                    {"1000", new I18nString(() => General.GeneralSettings.SeaLevelUnit(), "{0} m ü. M.", 1000)},
                    {"1500", new I18nString(() => General.GeneralSettings.SeaLevelUnit(), "{0} m ü. M.", 1500)},
                    {"2000", new I18nString(() => General.GeneralSettings.SeaLevelUnit(), "{0} m ü. M.", 2000)},
                    {"2500", new I18nString(() => General.GeneralSettings.SeaLevelUnit(), "{0} m ü. M.", 2500)},
                    {"3000", new I18nString(() => General.GeneralSettings.SeaLevelUnit(), "{0} m ü. M.", 3000)}
                };
                return altitudes;
            }
        }
    }
}

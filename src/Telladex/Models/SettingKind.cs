/*
 * Models a user setting with a title and an image. SettingKind shows its raw value as the display
 * title. SettingKindDict limits the value to keys of a dictionary of choices or to the empty
 * string, and shows that key's title. Adding, removing or renaming choices keeps the selected
 * value valid, falling back to the first key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telladex.Core;
using Telladex.Core.I18n;

namespace Telladex.Models
{
    public abstract class SettingKind : StorableKeyValue
    {
        public SettingKind(KeyValuePair<string, string> pair, I18nString title, String image)
            : base(pair)
        {
            KindTitle = title;
            KindImagePath = image;
        }

        public virtual I18nString ValueTitle
        {
            get { return new I18nString(Value); }
        }

        public virtual I18nString KindTitle { get; set; }

        public virtual String KindImagePath { get; set; }
    }

    public abstract class SettingKindDict : SettingKind
    {
        protected Dictionary<String, I18nString> _dict;

        public SettingKindDict(Dictionary<string, I18nString> dict, KeyValuePair<string, string> pair, 
            I18nString title, string image)
            : base(pair, title, image)
        {
            KindTitle = title;
            KindImagePath = image;
            _dict = dict;

            // A stored value that is no longer a choice falls back to the first key, or to "" when
            // there are no choices.
            if (_dict != null && pair.Value != null)
            {
                if (_dict.ContainsKey(pair.Value))
                    Value = pair.Value;
                else
                    Value = _dict.Keys.DefaultIfEmpty("").First();
            }
            else
            {
                // A null dictionary becomes an empty one; a null stored value keeps any given
                // choices but selects none of them.
                _dict = _dict ?? new Dictionary<String, I18nString>();
                Value = "";
            }
        }

        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventHandler<KeyValuePair<String, I18nString>> SettingAdded = (sender, e) => { };

        public virtual Dictionary<String, I18nString> AvailableSettings
        {
            get { return _dict; }
        }

        public override I18nString ValueTitle
        {
            get
            {
                I18nString title;

                // A value that is not a key, including "", is shown with an empty title and reset
                // to "".
                if (_dict.TryGetValue(Value, out title))
                    return title;
                else
                {
                    if (Value != "")
                        Value = "";
                    return new I18nString("");
                }
            }
        }

        public override string Value
        {
            get { return base.Value; }
            set
            {
                // Unknown keys are ignored without error, and the value stays as it was.
                if (_dict.ContainsKey(value) || value == "")
                {
                    base.Value = value;
                }
            }
        }

        public virtual void RemoveSettingValue(String key)
        {
            Boolean removed = _dict.Remove(key);
            // A failed remove also triggers the reset, so the value is re-picked as the first key.
            if (!removed || Value == key)
            {
                Value = _dict.Keys.DefaultIfEmpty("").First();
            }
        }

        public void AddSettingValue(String key, I18nString value)
        {
            // Throws on a duplicate key before the event is raised.
            _dict.Add(key, value);

            SettingAdded(this, new KeyValuePair<string, I18nString>(key, value));
        }

        public virtual void RenameValueTitle(String key, I18nString title)
        {
            if (!_dict.ContainsKey(key))
                return;

            _dict[key] = title;

            ManualEventTrigger();
        }

        /// <summary>
        /// Gives the value's position in enumeration order, or the count minus one when it is not
        /// found. Example: keys a, b, c give 1 for b and 2 for "", and an empty dictionary gives
        /// -1.
        /// </summary>
        public virtual Int32 CurrentSelectedSetting
        {
            get
            {
                var i = 0;

                foreach (var item in _dict)
                {
                    if (item.Key == Value)
                    {
                        return i;
                    }
                    i++;
                }
                return i - 1;
            }
        }
    }
}

/*
 * Wraps a string key/value pair whose setters raise SettingChanged, plus a handler that collects
 * such pairs and writes each change into a DBList of KeyValue rows. A pair reaches the database
 * only after it is registered through AddStorableKeyValueWithChangeEvent and one of its setters
 * then runs; adding it alone stores nothing.
 */
using Telladex.Models.SQLiteTables;
using System;
using System.Collections.Generic;
using Telladex.DataAccess;

namespace Telladex.Models
{
    public class StorableKeyValue
    {
        string _value;
        string _key;

        public StorableKeyValue(KeyValuePair<string, string> pair)
        {
            _value = pair.Value;
            _key = pair.Key;
        }

        /// <summary>
        /// Initialized with an empty delegate so it can be raised without a null check.
        /// </summary>
        public event EventHandler<KeyValuePair<string, string>> SettingChanged = delegate { };

        public virtual string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                SettingChanged(this, new KeyValuePair<string, string>(_key, _value));
            }
        }

        public virtual string Key
        {
            get { return _key; }
            set
            {
                // The new key is published, and the handler then stores the pair under that key,
                // leaving any row under the old key in place.
                _key = value;
                SettingChanged(this, new KeyValuePair<string, string>(_key, _value));
            }
        }

        public virtual KeyValuePair<string, string> KeyValue
        {
            get { return new KeyValuePair<string, string>(_key, _value); }
            set
            {
                _key = value.Key;
                _value = value.Value;
                SettingChanged(this, new KeyValuePair<string, string>(_key, _value));
            }
        }

        protected void ManualEventTrigger()
        {
            SettingChanged(this, new KeyValuePair<string, string>(_key, _value));
        }

        public static implicit operator string(StorableKeyValue skv) { return skv.Value; }

        public static implicit operator KeyValue(StorableKeyValue skv)
        {
            return new KeyValue(skv.Key, skv.Value);
        }

        public static implicit operator KeyValuePair<string, string>(StorableKeyValue skv) { return new KeyValuePair<string, string>(skv.Key, skv.Value); }
        
    }

    public class StorableKeyValueHandler<T> where T: StorableKeyValue
    {
        public List<T> AllSettings { get; set; }
        public DBList<Models.SQLiteTables.KeyValue> _dbList;

        public StorableKeyValueHandler(DBList<Models.SQLiteTables.KeyValue> dbList)
        {
            AllSettings = new List<T>();
            _dbList = dbList;
        }

        public event EventHandler<KeyValuePair<string, string>> SettingChanged = delegate { };
        public event EventHandler<StorableKeyValue> SettingAdded = delegate { };
        

        void SettingDidChange(object sender, KeyValuePair<string, string> pair)
        {
            var skv = sender as StorableKeyValue;
            if (skv != null)
            {
                // Searches by a KeyValue built from the key only. A hit replaces that row and a
                // miss appends one, both through the implicit KeyValue conversion.
                var exists = _dbList.IndexOf(new KeyValue(skv.Key));
                if (exists != -1)
                    _dbList[exists] = skv;
                else
                    _dbList.Add(skv);

            }

            SettingChanged(sender, pair);
        }

        /// <summary>
        /// Subscribing the same item twice makes each change write and notify twice.
        /// </summary>
        public void AddStorableKeyValueWithChangeEvent(T skv, int posFromEnd = 0)
        {
            skv.SettingChanged += SettingDidChange;
            AddStorableKeyValue(skv, posFromEnd);
        }

        public void AddStorableKeyValue(T skv, int posFromEnd = 0)
        {
            // posFromEnd counts back from the end: with 5 items and posFromEnd 2, the item goes to
            // index 3. A value of 0 appends, and values below 0 or above Count throw from
            // List.Insert.
            AllSettings.Insert(AllSettings.Count - posFromEnd, skv);
            SettingAdded(this, skv);
        }

    }
}

using System;
using Telladex.DataAccess;
using SQLite;

namespace Telladex.Models.SQLiteTables
{
    /// <summary>
    /// This class represents a Key/Value table in the database.
    /// </summary>
    public class KeyValue : IDBTable, IEquatable <KeyValue>
    {
        #region Contructors

        /// <summary>
        /// Empty default contructor.
        /// </summary>
        public KeyValue ()
        {
        }

        /// <summary>
        /// Constructor setting the key.
        /// </summary>
        public KeyValue (string key)
        {
            Key = key;
        }

        /// <summary>
        /// Constructor setting the key and the value.
        /// </summary>
        public KeyValue (string key, string val)
        {
            Key = key;
            Value = val;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [PrimaryKey, Unique, MaxLength (100)]
        public string Key {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [MaxLength (100)]
        public string Value {
            get;
            set;
        }


        /// <summary>
        /// Implementing IDBTable property PrimaryKey.
        /// </summary>
        [Ignore]
        public object PrimaryKey {
            // Alias for Key that [Ignore] keeps out of the table. Assigning a value that is not a
            // string throws InvalidCastException.
            get{ return Key; }
            set{ Key = (string)value; }
        }

        #endregion

        #region IEquatable implementation

        public bool Equals (KeyValue other)
        {
            // Compares keys only, ordinally and case-sensitively, and Value is ignored. Key and
            // other must both be non-null.
            return Key.Equals (other.Key);
        }

        #endregion
    }
}

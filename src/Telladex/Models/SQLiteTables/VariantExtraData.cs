using System;
using Telladex.DataAccess;
using SQLite;

namespace Telladex.Models.SQLiteTables
{
    /// <summary>
    /// One row per variant ID. Duration and Temperature are nullable, so a row can hold either one,
    /// both or neither.
    /// </summary>
    public class VariantExtraData : IDBTable, IEquatable <VariantExtraData>
    {
        #region Contructors

        /// <summary>
        /// Empty default contructor.
        /// </summary>
        public VariantExtraData ()
        {
        }

        /// <summary>
        /// Constructor setting the ID.
        /// </summary>
        public VariantExtraData (string id)
        {
            ID = id;
        }

        /// <summary>
        /// Constructor setting the ID, duration and temperature.
        /// </summary>
        public VariantExtraData (string id, int? duration, float? temperature)
        {
            ID = id;
            Duration = duration;
            Temperature = temperature;
        }

        #endregion

        #region DBTable Properties

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        [PrimaryKey, Unique, MaxLength (100)]
        public string ID {
            get;
            set;
        }

        #endregion

        #region Properties

        public int? Duration {
            get;
            set;
        }

        public float? Temperature {
            get;
            set;
        }

        /// <summary>
        /// Implementing IDBTable property PrimaryKey.
        /// </summary>
        [Ignore]
        public object PrimaryKey {
            // Alias for ID that [Ignore] keeps out of the table. Setting a non-string value throws
            // InvalidCastException.
            get{ return ID; }
            set{ ID = (string)value; }
        }

        #endregion

        #region IEquatable implementation

        public bool Equals (VariantExtraData other)
        {
            // Equality uses ID only, and Duration and Temperature are not compared. ID and other
            // must both be non-null.
            return ID.Equals (other.ID);
        }

        #endregion
    }
}

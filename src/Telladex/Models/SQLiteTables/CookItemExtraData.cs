using System;
using Telladex.DataAccess;
using SQLite;

namespace Telladex.Models.SQLiteTables
{
    /// <summary>
    /// One row per cook item ID. The favorite flag is stored against that ID.
    /// </summary>
    public class CookItemExtraData : IDBTable, IEquatable <CookItemExtraData>
    {
        #region Contructors

        /// <summary>
        /// Empty default contructor.
        /// </summary>
        public CookItemExtraData ()
        {
        }

        /// <summary>
        /// Constructor setting the ID.
        /// </summary>
        public CookItemExtraData (string id)
        {
            ID = id;
        }

        /// <summary>
        /// Constructor setting the ID and the favorite flag.
        /// </summary>
        public CookItemExtraData (string id, bool fav)
        {
            ID = id;
            Favorite = fav;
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

        public bool Favorite {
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

        public bool Equals (CookItemExtraData other)
        {
            // Equality uses ID only, and Favorite is not compared. ID and other must both be
            // non-null.
            return ID.Equals (other.ID);
        }

        #endregion
    }
}

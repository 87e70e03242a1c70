/*
 * Describes a Bluetooth LE peripheral as an SQLite row keyed by its identifier. The runtime-only
 * fields (peripheral object, RSSI, recently-seen flag) are left out of the table. Equality and
 * hashing for both interfaces use only PeripheralIdentifier.
 */
using System;
using System.Collections.Generic;
using Telladex.DataAccess;
using SQLite;
using Telladex.Core;

namespace Telladex.Models.SQLiteTables
{
	public class BLEDevice : IEquatable<BLEDevice>, IDBTable, IEqualityComparer<BLEDevice>
	{
		/// <summary>
		/// The parameterless constructor lets SQLite-net create instances when it reads rows.
		/// </summary>
		public BLEDevice ()
		{
			PeripheralObject = null;
			ShortlySeen = false;
		}

		public BLEDevice (String id, String name, Object peripheral)
		{
			PeripheralObject = peripheral;
			PeripheralIdentifier = id;
			PeripheralName = name;
			// The custom name starts out equal to the advertised name.
			PeripheralCustomName = name;
		}

		public BLEDevice (String pid)
		{
			PeripheralIdentifier = pid;
			PeripheralObject = null;
		}

		public BLEDevice (String name, String customName, String pid)
		{
			PeripheralName = name;
			PeripheralCustomName = customName;
			PeripheralIdentifier = pid;
			PeripheralObject = null;
		}

		[MaxLength (100), Unique, PrimaryKey]
		public String PeripheralIdentifier {
			get;
			set;
		}

		[MaxLength (100)]
		public String PeripheralName {
			get;
			set;
		}

		[MaxLength (100)]
		public String PeripheralCustomName {
			get;
			set;
		}

		public Boolean DeviceDeleted {
			get;
			set;
		}

		[Ignore]
		public Object PeripheralObject {
			get;
			set;
		}

		[Ignore]
		public Int32 RSSI {
			get;
			set;
		}

		[Ignore]
		public Boolean ShortlySeen {
			get;
			set;
		}

		#region IEquatable implementation

		/// <summary>
		/// Compares the identifiers ordinally; this instance's identifier must not be null.
		/// </summary>
		public bool Equals (BLEDevice another)
		{
			if (another == null)
				return false;

			return PeripheralIdentifier.Equals (another.PeripheralIdentifier);
		}

		#endregion

		#region IDBTable implementation

		/// <summary>
		/// The setter casts, so assigning a key that is not a string throws InvalidCastException.
		/// </summary>
		[Ignore]
		public Object PrimaryKey {
			get { return PeripheralIdentifier; }
			set { PeripheralIdentifier = (string)value; }
		}

		#endregion

		#region IEqualityComparer implementation

		/// <summary>
		/// object.Equals and GetHashCode are not overridden, so a hash collection uses this
		/// identifier rule only when a BLEDevice is passed to it as the comparer.
		/// </summary>
		bool IEqualityComparer<BLEDevice>.Equals (BLEDevice x, BLEDevice y)
		{
			return x.Equals (y);
		}

		int IEqualityComparer<BLEDevice>.GetHashCode (BLEDevice obj)
		{
			return obj.PeripheralIdentifier.GetHashCode ();
		}

		#endregion
	}
}

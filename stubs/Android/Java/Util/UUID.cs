// Stand-in for java.util.UUID, as used for Bluetooth service and characteristic ids.
using System;

namespace Java.Util
{
	public sealed class UUID : Java.Lang.Object
	{
		readonly Guid _value;

		UUID(Guid value)
		{
			_value = value;
		}

		/// <summary>
		/// As in Java, each of the five dash-separated fields is a hex number that may be written
		/// short ("1809-0000-1000-8000-00805f9b34fb" is 00001809-...).
		/// </summary>
		public static UUID FromString(string name)
		{
			string[] fields = name.Split('-');
			int[] widths = { 8, 4, 4, 4, 12 };
			for (int i = 0; i < fields.Length && i < widths.Length; i++)
				fields[i] = fields[i].PadLeft(widths[i], '0');
			return new UUID(Guid.Parse(string.Join("-", fields)));
		}

		public override string ToString()
		{
			return _value.ToString("D");
		}

		public override bool Equals(object obj)
		{
			return obj is UUID other && other._value == _value;
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}
	}
}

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

		public static UUID FromString(string name)
		{
			return new UUID(Guid.Parse(name));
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

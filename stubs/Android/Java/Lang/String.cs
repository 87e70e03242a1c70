// Stand-in for java.lang.String: what a .NET string turns into when stored as a Java object.
namespace Java.Lang
{
	// Internal: the app never names it, and a public Java.Lang.String would clash with System.String.
	internal sealed class String : Object, ICharSequence
	{
		readonly string _value;

		public String(string value)
		{
			_value = value;
		}

		public int Length()
		{
			return _value.Length;
		}

		public override string ToString()
		{
			return _value;
		}

		public override bool Equals(object obj)
		{
			return obj is String other && other._value == _value;
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}
	}
}

// Stand-in for the Java exceptions the app catches: java.lang.Throwable and its runtime subclasses.
namespace Java.Lang
{
	public class Throwable : System.Exception
	{
		public Throwable(string message) : base(message)
		{
		}
	}

	public class RuntimeException : Throwable
	{
		public RuntimeException(string message) : base(message)
		{
		}
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message)
		{
		}
	}
}

// Stand-in for Java.Lang.Object, the base of every Java-side object in Xamarin.Android.
using System;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject
	{
		static long _lastHandle;

		public Object()
		{
			Handle = new IntPtr(Interlocked.Increment(ref _lastHandle));
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			Handle = handle;
		}

		/// <summary>The peer's handle; IntPtr.Zero once the object is disposed.</summary>
		public IntPtr Handle { get; private set; }

		public void Dispose()
		{
			if (Handle == IntPtr.Zero)
				return;
			Dispose(true);
			Handle = IntPtr.Zero;
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>A .NET string passed where a Java object is expected becomes a java.lang.String.</summary>
		public static implicit operator Object(string value)
		{
			return value == null ? null : new String(value);
		}

		/// <summary>An int passed where a Java object is expected becomes a java.lang.Integer.</summary>
		public static implicit operator Object(int value)
		{
			return new Integer(value);
		}
	}
}

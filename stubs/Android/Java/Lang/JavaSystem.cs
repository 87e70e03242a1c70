// Stand-in for java.lang.System and java.lang.Runtime: garbage collection and the memory limit.
using System;

namespace Java.Lang
{
	public static class JavaSystem
	{
		public static void Gc()
		{
			GC.Collect();
		}
	}

	public sealed class Runtime : Object
	{
		static readonly Runtime _runtime = new Runtime();

		Runtime()
		{
		}

		public static Runtime GetRuntime()
		{
			return _runtime;
		}

		/// <summary>The most memory the process may use, in bytes.</summary>
		public long MaxMemory()
		{
			return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
		}
	}
}

/*
 * Holds the standard Unix permission bits for owner, group and others, and a P/Invoke binding to
 * libc chmod that takes a path and a mode built by OR-ing those bits.
 */
using System.Runtime.InteropServices;

namespace LinuxUtils
{
	static class Syscall
	{
		/// <summary>
		/// Each RWX value is the sum of its three bits, e.g. 448 = 256 + 128 + 64 (octal 0700).
		/// </summary>
		public const int S_IRWXU = 448;
		public const int S_IRUSR = 256;
		public const int S_IWUSR = 128;
		public const int S_IXUSR = 64;

		public const int S_IRWXG = 56;
		public const int S_IRGRP = 32;
		public const int S_IWGRP = 16;
		public const int S_IXGRP = 8;

		public const int S_IRWXO = 7;
		public const int S_IROTH = 4;
		public const int S_IWOTH = 2;
		public const int S_IXOTH = 1;

		/// <summary>
		/// Returns the C library's int result unchanged.
		/// </summary>
		[DllImport("c")]
		public static extern int chmod(string path, int mode);
	}
}

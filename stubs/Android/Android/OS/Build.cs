// Stand-in for android.os.Build: what the device reports about itself (here: this machine).
using System;
using System.Runtime.InteropServices;

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		M = 23,
	}

	public static class Build
	{
		public static string Model { get { return System.Environment.MachineName; } }

		public static string Product { get { return RuntimeInformation.OSDescription; } }

		public static class VERSION
		{
			/// <summary>The API level this stand-in offers: its support-library calls are those of Android 6.</summary>
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.M; } }

			public static string Release { get { return System.Environment.OSVersion.VersionString; } }
		}
	}
}

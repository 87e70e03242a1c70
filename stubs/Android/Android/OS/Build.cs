// Stand-in for android.os.Build: what the device reports about itself (here: this machine).
using System;
using System.Runtime.InteropServices;

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		LollipopMr1 = 22,
	}

	public static class Build
	{
		public static string Model { get { return System.Environment.MachineName; } }

		public static string Product { get { return RuntimeInformation.OSDescription; } }

		public static class VERSION
		{
			/// <summary>The stand-in device runs the API level the app targets (Android 5.1).</summary>
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.LollipopMr1; } }

			public static string Release { get { return System.Environment.OSVersion.VersionString; } }
		}
	}
}

// Stand-in for android.content.pm.PackageManager: the installed app's package details.
using Android.App;

namespace Android.Content.PM
{
	public sealed class PackageManager : Java.Lang.Object
	{
		internal PackageManager()
		{
		}

		/// <summary>The details of the app's own package, from its manifest; no other package is installed.</summary>
		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			if (packageName != Manifest.Package)
				throw new NameNotFoundException(packageName);
			return new PackageInfo(packageName, Manifest.VersionName, Manifest.VersionCode);
		}

		public class NameNotFoundException : Java.Lang.Throwable
		{
			public NameNotFoundException(string name) : base(name)
			{
			}
		}
	}

	public sealed class PackageInfo : Java.Lang.Object
	{
		internal PackageInfo(string packageName, string versionName, int versionCode)
		{
			PackageName = packageName;
			VersionName = versionName;
			VersionCode = versionCode;
		}

		public string PackageName { get; }

		public string VersionName { get; }

		public int VersionCode { get; }
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3,
	}
}

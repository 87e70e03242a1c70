// Stand-in for android.content.pm.PackageManager: the installed app's package details.
using System.Reflection;
using Android.App;

namespace Android.Content.PM
{
	public sealed class PackageManager : Java.Lang.Object
	{
		internal PackageManager()
		{
		}

		/// <summary>The package's version is the entry assembly's version.</summary>
		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			if (packageName != Application.Context.PackageName)
				throw new NameNotFoundException(packageName);
			var version = Assembly.GetEntryAssembly()?.GetName().Version ?? new System.Version(1, 0, 0, 0);
			return new PackageInfo(packageName, version.ToString(3), System.Math.Max(version.Revision, 0));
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

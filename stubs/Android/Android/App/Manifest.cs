// Stand-in for the installed app's manifest: AndroidManifest.xml beside the program, as the APK carries it.
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Android.App
{
	/// <summary>
	/// The package name and version from AndroidManifest.xml in the program's folder; without one,
	/// the package is named after the entry assembly and takes its version.
	/// </summary>
	internal static class Manifest
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		static Manifest()
		{
			var assembly = Assembly.GetEntryAssembly()?.GetName();
			var version = assembly?.Version ?? new System.Version(1, 0, 0, 0);
			Package = (assembly?.Name ?? "app").ToLowerInvariant();
			VersionName = version.ToString(3);
			VersionCode = System.Math.Max(version.Revision, 0);

			string path = Path.Combine(System.AppContext.BaseDirectory, "AndroidManifest.xml");
			if (!File.Exists(path))
				return;
			var root = XDocument.Load(path).Root;
			Package = (string)root.Attribute("package") ?? Package;
			VersionName = (string)root.Attribute(AndroidNs + "versionName") ?? VersionName;
			VersionCode = (int?)root.Attribute(AndroidNs + "versionCode") ?? VersionCode;
			Theme = (string)root.Element("application")?.Attribute(AndroidNs + "theme");
		}

		/// <summary>The application's theme ("@style/x"), which activities without their own take.</summary>
		public static string Theme { get; }

		public static string Package { get; }

		public static string VersionName { get; }

		public static int VersionCode { get; }
	}
}

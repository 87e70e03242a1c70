// Stand-in for the APK expansion file reader (System.IO.Compression.Zip): reads the app's
// main/patch .obb files, which are zip archives, with System.IO.Compression.
using System.Collections.Generic;
using System.IO;
using Android.Content;

namespace System.IO.Compression.Zip
{
	public static class ApkExpansionSupport
	{
		/// <summary>
		/// The expansion files main.&lt;mainVersion&gt;.&lt;package&gt;.obb and
		/// patch.&lt;patchVersion&gt;.&lt;package&gt;.obb from the app's OBB folder, as one set of
		/// entries; a file that is not there adds none.
		/// </summary>
		public static ExpansionZipFile GetApkExpansionZipFile(Context ctx, int mainVersion, int patchVersion)
		{
			string folder = ctx.ObbDir.AbsolutePath;
			var result = new ExpansionZipFile();
			result.AddZipFile(Path.Combine(folder, "main." + mainVersion + "." + ctx.PackageName + ".obb"));
			result.AddZipFile(Path.Combine(folder, "patch." + patchVersion + "." + ctx.PackageName + ".obb"));
			return result;
		}
	}

	/// <summary>The entries of one or more expansion files; a later file's entry replaces an earlier one of the same name.</summary>
	public class ExpansionZipFile
	{
		readonly List<ZipFileEntry> _entries = new List<ZipFileEntry>();

		internal void AddZipFile(string zipFileName)
		{
			if (!File.Exists(zipFileName))
				return;
			using (var archive = ZipFile.OpenArchive(zipFileName))
			{
				foreach (var e in archive.Entries)
				{
					_entries.RemoveAll(x => x.FilenameInZip == e.FullName);
					_entries.Add(new ZipFileEntry(zipFileName, e.FullName));
				}
			}
		}

		public ZipFileEntry[] GetAllEntries()
		{
			return _entries.ToArray();
		}

		/// <summary>The entry with this path in the archive, or null.</summary>
		public ZipFileEntry GetEntry(string path)
		{
			return _entries.Find(x => x.FilenameInZip == path);
		}
	}

	public class ZipFileEntry
	{
		internal ZipFileEntry(string zipFileName, string filenameInZip)
		{
			ZipFileName = zipFileName;
			FilenameInZip = filenameInZip;
		}

		/// <summary>The path of the expansion file holding the entry.</summary>
		public string ZipFileName { get; }

		/// <summary>The entry's path inside the archive.</summary>
		public string FilenameInZip { get; }
	}

	/// <summary>One opened expansion file.</summary>
	public class ZipFile : IDisposable
	{
		readonly ZipArchive _archive;

		public ZipFile(string zipFileName)
		{
			_archive = OpenArchive(zipFileName);
		}

		internal static ZipArchive OpenArchive(string zipFileName)
		{
			return new ZipArchive(File.OpenRead(zipFileName), ZipArchiveMode.Read);
		}

		/// <summary>Writes the entry's content to the file (replacing it); false if the archive has no such entry.</summary>
		public bool ExtractFile(ZipFileEntry entry, string filename)
		{
			var e = _archive.GetEntry(entry.FilenameInZip);
			if (e == null)
				return false;
			e.ExtractToFile(filename, true);
			return true;
		}

		public void Dispose()
		{
			_archive.Dispose();
		}
	}
}

// Stand-in for android.content.ContentResolver: opens the content an URI names.
using System.IO;
using Android.App;

namespace Android.Content
{
	public sealed class ContentResolver : Java.Lang.Object
	{
		internal ContentResolver()
		{
		}

		/// <summary>Opens file: URIs and android.resource://package/id URIs.</summary>
		public Stream OpenInputStream(Android.Net.Uri uri)
		{
			switch (uri.Scheme)
			{
				case "file":
					return File.OpenRead(uri.Path);
				case "android.resource":
					return Application.Context.Resources.OpenRawResource(int.Parse(uri.Path.TrimStart('/')));
				default:
					throw new FileNotFoundException("No content provider for " + uri);
			}
		}
	}
}

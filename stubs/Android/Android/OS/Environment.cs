// Stand-in for android.os.Environment: the shared ("external") storage folder.
namespace Android.OS
{
	public static class Environment
	{
		public static Java.IO.File ExternalStorageDirectory
		{
			get { return new Java.IO.File(System.IO.Path.Combine(Android.Content.Context.StorageRoot, "sdcard")); }
		}
	}
}

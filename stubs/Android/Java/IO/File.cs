// Stand-in for java.io.File, the folders Android hands out (cache, external storage).
namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			AbsolutePath = System.IO.Path.GetFullPath(path);
		}

		public string AbsolutePath { get; }
	}
}

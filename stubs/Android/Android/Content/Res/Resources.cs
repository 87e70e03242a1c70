// Stand-in for android.content.res.Resources: the app's resources and the device configuration.
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
	/// <summary>
	/// The app's own resource table (layouts, colours, drawables, raw files) is not loaded on
	/// this machine yet, so only the framework resources the app uses are found; any other id
	/// misses as an unknown id does on Android.
	/// </summary>
	public sealed class Resources : Java.Lang.Object
	{
		internal Resources()
		{
		}

		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

		public Configuration Configuration { get { return new Configuration(DisplayMetrics); } }

		public Color GetColor(int id)
		{
			if (id == Android.Resource.Color.Transparent)
				return Color.Transparent;
			throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
		}

		public Drawable GetDrawable(int id)
		{
			if (id == Android.Resource.Color.Transparent)
				return new ColorDrawable(Color.Transparent);
			throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
		}

		public Stream OpenRawResource(int id)
		{
			throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
		}

		/// <summary>The id of the named resource, 0 if there is none.</summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			return 0;
		}

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string name) : base(name)
			{
			}
		}
	}

	public sealed class Configuration : Java.Lang.Object
	{
		internal Configuration(DisplayMetrics metrics)
		{
			Orientation = metrics.WidthPixels > metrics.HeightPixels ? Orientation.Landscape : Orientation.Portrait;
			// Size classes by the shorter side in dp, as Android buckets them.
			float dp = System.Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density;
			ScreenLayout = dp >= 720 ? ScreenLayout.SizeXlarge : dp >= 480 ? ScreenLayout.SizeLarge : dp >= 320 ? ScreenLayout.SizeNormal : ScreenLayout.SizeSmall;
		}

		public Orientation Orientation { get; }

		public ScreenLayout ScreenLayout { get; }
	}

	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2,
	}

	[System.Flags]
	public enum ScreenLayout
	{
		SizeSmall = 1,
		SizeNormal = 2,
		SizeLarge = 3,
		SizeXlarge = 4,
		SizeMask = 15,
	}

	/// <summary>Reads the files shipped in the app's Assets folder beside the program.</summary>
	public sealed class AssetManager : Java.Lang.Object
	{
		internal AssetManager()
		{
		}

		public Stream Open(string fileName)
		{
			return File.OpenRead(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Assets", fileName));
		}
	}
}

// Stand-in for android.content.res.Resources: the app's resources and the device configuration.
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
	/// <summary>The app's resources (from the resource table) and the device configuration.</summary>
	public sealed class Resources : Java.Lang.Object
	{
		internal Resources()
		{
		}

		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

		public Configuration Configuration { get { return new Configuration(DisplayMetrics); } }

		static NotFoundException NotFound(int id)
		{
			return new NotFoundException("Resource ID #0x" + id.ToString("x"));
		}

		public Color GetColor(int id)
		{
			if (id == Android.Resource.Color.Transparent)
				return Color.Transparent;
			string v = ResourceTable.ColorValue(id);
			if (v == null)
				throw NotFound(id);
			return ParseColor(v);
		}

		/// <summary>"#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB", as colour resources are written.</summary>
		internal static Color ParseColor(string v)
		{
			string hex = v.TrimStart('#');
			if (hex.Length <= 4)
				hex = string.Concat(System.Linq.Enumerable.Select(hex, c => new string(c, 2)));
			uint argb = System.Convert.ToUInt32(hex, 16);
			if (hex.Length == 6)
				argb |= 0xff000000;
			return new Color((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));
		}

		/// <summary>A colour as a ColorDrawable; an image file as a BitmapDrawable; a frame list as an AnimationDrawable.</summary>
		public Drawable GetDrawable(int id)
		{
			if (id == Android.Resource.Color.Transparent)
				return new ColorDrawable(Color.Transparent);
			if (!ResourceTable.TryGetName(id, out string type, out string name))
				throw NotFound(id);
			if (type == "color")
				return new ColorDrawable(GetColor(id));
			var xml = ResourceTable.XmlOf(id);
			if (xml != null && xml.Root.Name.LocalName == "animation-list")
				return new AnimationDrawable { Name = name };
			string file = ResourceTable.FileOf(id);
			if (file == null)
				throw NotFound(id);
			var bitmap = BitmapFactory.DecodeFile(file, null);
			if (bitmap == null)
				throw NotFound(id);
			return new BitmapDrawable(this, bitmap);
		}

		/// <summary>The file of a raw or drawable resource.</summary>
		public Stream OpenRawResource(int id)
		{
			string file = ResourceTable.FileOf(id);
			if (file == null)
				throw NotFound(id);
			return File.OpenRead(file);
		}

		/// <summary>The id of the named resource ("name", "type/name" or "package:type/name"), 0 if there is none.</summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			if (name == null)
				return 0;
			int colon = name.IndexOf(':');
			string package = colon < 0 ? defPackage : name.Substring(0, colon);
			string rest = colon < 0 ? name : name.Substring(colon + 1);
			int slash = rest.IndexOf('/');
			string type = slash < 0 ? defType : rest.Substring(0, slash);
			string entry = slash < 0 ? rest : rest.Substring(slash + 1);
			if (package == "android")
				return ResourceTable.GetId(null, "android:" + type + "/" + entry);
			return ResourceTable.GetId(type, entry);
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

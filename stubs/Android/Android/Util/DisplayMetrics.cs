// Stand-in for android.util.DisplayMetrics: the size and density of the device's screen.
namespace Android.Util
{
	/// <summary>The stand-in device has a 1080 x 1920 pixel phone screen at density 3 (xxhdpi).</summary>
	public sealed class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; } = 1080;

		public int HeightPixels { get; set; } = 1920;

		public float Density { get; set; } = 3f;

		public float ScaledDensity { get; set; } = 3f;
	}
}

// Stand-in for android.text.style spans: an image in the text, and a text appearance style.
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Text.Style
{
	public class ImageSpan : Java.Lang.Object
	{
		public ImageSpan(Drawable d)
		{
			Drawable = d;
		}

		public Drawable Drawable { get; }
	}

	public class TextAppearanceSpan : Java.Lang.Object
	{
		public TextAppearanceSpan(Context context, int appearance)
		{
			Appearance = appearance;
		}

		/// <summary>The style resource whose text attributes apply.</summary>
		public int Appearance { get; }
	}
}

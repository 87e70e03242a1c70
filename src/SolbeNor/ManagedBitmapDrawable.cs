using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace SolbeNor
{
	/// <summary>
	/// Bitmap drawable whose displayed state, set by ManagedImageView, goes into BitmapCache's
	/// display count under its key, so the bitmap is not reused while it is shown.
	/// </summary>
	public class ManagedBitmapDrawable : BitmapDrawable
	{
		private readonly string _key;

		public ManagedBitmapDrawable(Resources res, Bitmap bitmap, string key) : base(res, bitmap)
		{
			_key = key;
		}

		public void SetIsDisplayed(bool isDisplayed)
		{
			if (isDisplayed)
				BitmapCache.Instance.IncrementDisplayCount(_key);
			else
				BitmapCache.Instance.DecrementDisplayCount(_key);
		}
	}
}

/*
 * Reports to BitmapCache when this view is given a bitmap and when it leaves the window, using the
 * string form of its Tag as the key. An untagged view reports nothing, so the Tag must be set
 * before SetImageBitmap for the bitmap to be counted.
 */
using Android.App;
using Android.Content;
using Android.Widget;

using Android.Graphics;

namespace SolbeNor
{
	public class DisplayCountingImageView : ImageView
	{
		public DisplayCountingImageView(Context context) : base(context) { Initialize(); }

		public DisplayCountingImageView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { Initialize(); }

		public DisplayCountingImageView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

		void Initialize()
		{
		}

		protected override void OnDetachedFromWindow()
		{
			// Decrements on detach, pairing with the increment made in SetImageBitmap.
			if (this.Tag != null) 
				BitmapCache.Instance.DecrementDisplayCount (this.Tag.ToString());
			
			base.OnDetachedFromWindow();				
		}

		public override void SetImageBitmap (Bitmap bm)
		{
			if (this.Tag != null) 
				BitmapCache.Instance.IncrementDisplayCount(this.Tag.ToString());

			base.SetImageBitmap(bm);
		}

	}
}

using System;
using Android.Content;
using Android.Widget;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Net;

namespace SolbeNor
{
    /// <summary>
    /// Extension of the ImageView widget which handles updating Bitmap drawables'
    /// displayed state when setting the image Drawable, URI, or resource, which
    /// will make it participate in bitmap memory management.
    /// </summary>
    public class ManagedImageView : ImageView
    {
        public ManagedImageView(Context c) : base(c) {}

        public override void SetImageDrawable(Drawable drawable)
        {
            // The previous drawable has to be captured before the base call replaces it, so it can
            // be marked as no longer displayed.
            var oldDrawable = this.Drawable;
            base.SetImageDrawable(drawable);
            // The old drawable is released first and the new one marked after, so the same
            // drawable set again ends up marked as displayed.
            UpdateDrawableDisplayedState(oldDrawable, false);
            UpdateDrawableDisplayedState(drawable, true);
        }

        public override void SetImageResource(int resId)
        {
            var oldDrawable = this.Drawable;
            base.SetImageResource(resId);
            UpdateDrawableDisplayedState(oldDrawable, false);
            // No way to access the new minted Drawable. Segments of our Bitmap memory managemetn
            // will be disabled for this image.
        }

        public override void SetImageURI(Android.Net.Uri uri)
        {
            var oldDrawable = this.Drawable;
            base.SetImageURI(uri);
            UpdateDrawableDisplayedState(oldDrawable, false);
            // No way to access the new minted Drawable. Segments of our Bitmap memory managemetn
            // will be disabled for this image.
        }

        /// <summary>
        /// Walks LayerDrawable children recursively so managed bitmaps nested in layers are tracked
        /// too; any other drawable type, and null, is ignored.
        /// </summary>
        public void UpdateDrawableDisplayedState(Drawable drawable, bool isDisplayed)
        {
            if (drawable is ManagedBitmapDrawable)
            {
                ((ManagedBitmapDrawable)drawable).SetIsDisplayed(isDisplayed);
            }
            else if (drawable is LayerDrawable)
            {
                var layerDrawable = (LayerDrawable)drawable;
                for (var i = 0; i < layerDrawable.NumberOfLayers; i++)
                {
                    var childDrawable = layerDrawable.GetDrawable(i);
                    UpdateDrawableDisplayedState(childDrawable, isDisplayed);
                }
            }
        }
    }
}

/*
 * Decodes Android images from a resource id, a file path or a pair of streams at a reduced size
 * near a requested width and height. Every loader uses two passes over one options object. The
 * first pass reads only the bounds, filling OutWidth, OutHeight and OutMimeType.
 * CalculateInSampleSize turns those bounds into a power-of-two InSampleSize, and the second pass
 * decodes the pixels. The plain loaders ask BitmapCache for a reusable bitmap through
 * CheckInBitmap before the second pass. The top-crop loaders instead use CalcOffsets to pick a
 * region with the requested aspect ratio, decode only that region in a separate task, and scale it
 * to exactly the requested size.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;

namespace SolbeNor
{
    public static class BitmapLoader
    {
        /// <summary>
        /// Returns a power-of-two divisor from the bounds already in options, and returns 1 when
        /// the image fits within both requested sizes. The loop doubles the divisor only while both
        /// halved dimensions, divided by it, still exceed the request. Example: a 4000x3000 PNG for
        /// 500x500 has halves of 1500 and 2000, so the divisor goes 1, 2, 4 and stops at 4 because
        /// 1500/4 = 375.
        /// </summary>
        static int CalculateInSampleSize(Android.Graphics.BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Resolution of loaded image
            float imgHeight = options.OutHeight;
            float imgWidth = options.OutWidth;

            // Held as a double so that halfHeight / inSampleSize divides without integer
            // truncation; it is cast back to int on return.
            var inSampleSize = 1.0;
            if (imgHeight > reqHeight || imgWidth > reqWidth)
            {
                var halfHeight = (int)(imgHeight / 2f);
                var halfWidth = (int)(imgWidth / 2f);

                float extraScale = 1;

                // JPEG sources get both halves doubled in the loop test, which adds one more
                // doubling: the same 4000x3000 image as a JPEG yields 8 instead of 4.
                if (options.OutMimeType != null && options.OutMimeType.Contains("jpeg"))
                {
                    extraScale = 2;
                }

                while ((halfHeight / inSampleSize * extraScale) > reqHeight && (halfWidth / inSampleSize * extraScale) > reqWidth)
                {
                    inSampleSize *= 2;
                }

            }

            return (int)inSampleSize;
        }

        /// <summary>
        /// Sets InBitmap when BitmapCache.Instance returns a bitmap for these options, so the pixel
        /// decode writes into that bitmap's memory instead of allocating. It must run after
        /// InSampleSize is set and before the second decode, which is the pass that uses InBitmap.
        /// </summary>
        static void CheckInBitmap(Android.Graphics.BitmapFactory.Options options)
        {
            options.InMutable = true;

            Bitmap inBitmap = BitmapCache.Instance.GetBitmapFromReusableSet(options);
            if (inBitmap != null)
            {
                options.InBitmap = inBitmap;
            }
        }

        /// <summary>
        /// The bounds from the first decode stay in the same options object for the second. The
        /// result is about the source size divided by InSampleSize, not exactly the requested size.
        /// </summary>
        public static async Task<Bitmap> LoadScaledImgAsync(int reqWidth, int reqHeight, Resources res, int drawableResource)
        {
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            await Android.Graphics.BitmapFactory.DecodeResourceAsync(res, drawableResource, options);
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            CheckInBitmap(options);

            // If this flag stayed set, the second call would again fill in only the bounds and
            // return no pixels.
            options.InJustDecodeBounds = false;
            return await Android.Graphics.BitmapFactory.DecodeResourceAsync(res, drawableResource, options);

        }

        public static Bitmap LoadScaledImg(int reqWidth, int reqHeight, Resources r, int id)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            Android.Graphics.BitmapFactory.DecodeResource(r, id, options);

            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            CheckInBitmap(options);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            return Android.Graphics.BitmapFactory.DecodeResource(r, id, options);
        }

        /// <summary>
        /// Same two-pass flow as the resource loader, reading the file at path twice.
        /// </summary>
        public static async Task<Bitmap> LoadScaledImgAsync(int reqWidth, int reqHeight, string path)
        {
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            await Android.Graphics.BitmapFactory.DecodeFileAsync(path, options);
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            CheckInBitmap(options);

            options.InJustDecodeBounds = false;
            return await Android.Graphics.BitmapFactory.DecodeFileAsync(path, options);
        }

        public static Bitmap LoadScaledImg(int reqWidth, int reqHeight, string path)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            Android.Graphics.BitmapFactory.DecodeFile(path, options);

            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            CheckInBitmap(options);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            return Android.Graphics.BitmapFactory.DecodeFile(path, options);
        }

        /// <summary>
        /// Takes two streams because the bounds pass consumes s1. Both are disposed here: s1 right
        /// after the bounds pass and s2 after the pixel decode, so callers must not reuse either.
        /// </summary>
        public static async Task<Bitmap> LoadScaledImgAsync(int reqWidth, int reqHeight, Stream s1, Stream s2)
        {
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            await Android.Graphics.BitmapFactory.DecodeStreamAsync(s1, null, options);

            s1.Dispose();

            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            CheckInBitmap(options);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            var bitmap = await Android.Graphics.BitmapFactory.DecodeStreamAsync(s2, null, options);
            s2.Dispose();

            return bitmap;
        }

        /// <summary>
        /// Synchronous twin of the stream overload above, with the same ownership of s1 and s2.
        /// </summary>
        public static Bitmap LoadScaledImg(int reqWidth, int reqHeight, Stream s1, Stream s2)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            Android.Graphics.BitmapFactory.DecodeStream(s1, null, options);

            s1.Dispose();

            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            CheckInBitmap(options);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            var bitmap = Android.Graphics.BitmapFactory.DecodeStream(s2, null, options);
            s2.Dispose();

            return bitmap;
        }

        /// <summary>
        /// Gives the source-pixel trim needed to match the requested aspect ratio by comparing the
        /// per-axis ratios of source size to requested size. Only one of the two outputs is ever
        /// nonzero.
        /// </summary>
        static void CalcOffsets(Android.Graphics.BitmapFactory.Options options, int reqWidth, int reqHeight, out int offsetLeft, out int offsetBottom)
        {
            offsetLeft = 0;
            offsetBottom = 0;

            // Example for a relatively tall image: 1000x2000 to 500x500 gives 2 <= 4, so
            // offsetBottom = 2000 - 2*500 = 1000 and the bottom half is dropped.
            if (options.OutWidth / (float)reqWidth <= options.OutHeight / (float)reqHeight)
            {
                // Width is relatively smaller than height, will determine how much needs to be cropped from the height of the image to get the desired aspect
                offsetBottom = (int)(options.OutHeight - options.OutWidth / (float)reqWidth * reqHeight);
                offsetLeft = 0;
            }
            else
            {
                // Height is relatively smaller than width, will determine how much needs to be cropped from the width of the image to get the desired aspect
                offsetBottom = 0;
                // Wide images are trimmed equally on both sides: 2000x1000 to 500x500 gives (2000
                // - 2*500)/2 = 500 pixels per side.
                offsetLeft = (int)((options.OutWidth - options.OutHeight / (float)reqHeight * reqWidth) / 2f);
            }
        }

        /// <summary>
        /// Keeps the top of the resource image and centers it horizontally, then returns a bitmap
        /// of exactly reqWidth by reqHeight.
        /// </summary>
        public static async Task<Bitmap> LoadScaledImgTopCropAsync(int reqWidth, int reqHeight, Resources res, int drawableResource)
        {
            // Unscaled, so the bounds are the source pixels the region decoder crops in, not the
            // sizes scaled from the resource's density to the screen's.
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true, InScaled = false };
            await Android.Graphics.BitmapFactory.DecodeResourceAsync(res, drawableResource, options);

            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            // Cleared so that DecodeRegion, which receives these options, produces pixels.
            // OutWidth and OutHeight keep the bounds that CalcOffsets and the region rectangle
            // use.
            options.InJustDecodeBounds = false;

            var packageInfo = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationContext.PackageName, 0);

            // An android.resource URI from the package name and numeric id lets ContentResolver
            // open the resource as a stream, which BitmapRegionDecoder accepts where a resource id
            // is not accepted.
            var uri = Android.Net.Uri.Parse("android.resource://" + packageInfo.PackageName + "/" + drawableResource);
            var offsetLeft = 0;
            var offsetBottom = 0;

            CalcOffsets(options, reqWidth, reqHeight, out offsetLeft, out offsetBottom);

            // The region decode and the final scaling run inside a task started with
            // Task.Factory.StartNew, and the result is awaited.
            return await Task.Factory.StartNew(() =>
            {
                Bitmap bitmap;
                using (var inputStream = Android.App.Application.Context.ContentResolver.OpenInputStream(uri))
                using (var decoder = BitmapRegionDecoder.NewInstance(inputStream, false))
                {
                    // The Rect is left, top, right, bottom. A top of 0 keeps the upper rows, and
                    // the horizontal trim comes off both sides. InSampleSize in options shrinks
                    // the decoded region, and CreateScaledBitmap then resizes it with filtering to
                    // the exact requested size.
                    bitmap = decoder.DecodeRegion(new Rect(offsetLeft, 0, options.OutWidth - offsetLeft, options.OutHeight - offsetBottom), options);
                }
                return Bitmap.CreateScaledBitmap(bitmap, reqWidth, reqHeight, true);
            });
        }

        /// <summary>
        /// Path version of the top crop. The region decoder opens the file itself, so only the
        /// bounds pass reads it through BitmapFactory.
        /// </summary>
        public static async Task<Bitmap> LoadScaledImgTopCropAsync(int reqWidth, int reqHeight, string path)
        {
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            await Android.Graphics.BitmapFactory.DecodeFileAsync(path, options);

            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            options.InJustDecodeBounds = false;

            var offsetLeft = 0;
            var offsetBottom = 0;

            CalcOffsets(options, reqWidth, reqHeight, out offsetLeft, out offsetBottom);

            return await Task.Factory.StartNew(() =>
            {
                Bitmap bitmap;
                using (var decoder = BitmapRegionDecoder.NewInstance(path, false))
                {
                    bitmap = decoder.DecodeRegion(new Rect(offsetLeft, 0, options.OutWidth - offsetLeft, options.OutHeight - offsetBottom), options);
                }
                return Bitmap.CreateScaledBitmap(bitmap, reqWidth, reqHeight, true);
            });
        }

        /// <summary>
        /// s1 serves only the bounds pass and is disposed right after it. s2 is read by the region
        /// decoder inside the task.
        /// </summary>
        public static async Task<Bitmap> LoadScaledImgTopCropAsync(int reqWidth, int reqHeight, Stream s1, Stream s2)
        {
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            await Android.Graphics.BitmapFactory.DecodeStreamAsync(s1, null, options);
            s1.Dispose();

            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            options.InJustDecodeBounds = false;

            var offsetLeft = 0;
            var offsetBottom = 0;

            CalcOffsets(options, reqWidth, reqHeight, out offsetLeft, out offsetBottom);

            var bitmap = await Task.Factory.StartNew(() =>
            {
                Bitmap bitmap2;
                using (var decoder = BitmapRegionDecoder.NewInstance(s2, false))
                {
                    bitmap2 = decoder.DecodeRegion(new Rect(offsetLeft, 0, options.OutWidth - offsetLeft, options.OutHeight - offsetBottom), options);
                }
                return Bitmap.CreateScaledBitmap(bitmap2, reqWidth, reqHeight, true);
            });

            // Disposed only after the awaited task has finished reading s2.
            s2.Dispose();
            return bitmap;
        }
    }
}

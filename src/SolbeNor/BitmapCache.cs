/*
 * Keeps decoded bitmaps in a process-wide LRU cache and fills ImageViews from it. A cache key is a
 * path plus the target width and height. LoadBitmap shows a cached bitmap at once. On a miss it
 * shows a placeholder, decodes through BitmapLoader on a background task, hands the result to the
 * view on the UI thread only if the view still wants that key, and then caches it. PreLoadBitmap
 * decodes synchronously to fill the cache ahead of time. Each eviction disposes the bitmap, and
 * enough evicted memory forces both the .NET and the Java garbage collectors to run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;
using Java.Lang;
using Telladex.Core;
using Android.Graphics.Drawables;
using System.Runtime.CompilerServices;

namespace SolbeNor
{
    /// <summary>
    /// A singleton: the constructor is private and callers reach the one object through Instance.
    /// </summary>
    public sealed class BitmapCache
    {
        public delegate void BitmapLoadedDelegate(string path);

        /// <summary>
        /// Raised with the path at the end of each LoadBitmap, on a hit, after a decode, or after a
        /// failed decode; after a decode it is raised on the UI thread.
        /// </summary>
        public event BitmapLoadedDelegate BitmapLoaded;

        static BitmapCache _instance = new BitmapCache();

        /// <summary>
        /// An entry in the reusable set. It holds its bitmap weakly, so the GC can reclaim it, and
        /// two entries are equal when their Key matches.
        /// </summary>
        internal class ReusableBitmap : IEquatable<ReusableBitmap>, IEqualityComparer<ReusableBitmap>
        {
            public ReusableBitmap(string key, int size, WeakReference<Bitmap> wbmp)
            {
                this.Key = key;
                this.Size = size;
                this.WeakBitmap = wbmp;
            }

            public string Key { get; set; }
            public int Size { get; set; }
            public WeakReference<Bitmap> WeakBitmap { get; set; }

            public bool Equals(ReusableBitmap other)
            {
                return Key == other.Key;
            }

            public bool Equals(ReusableBitmap x, ReusableBitmap y)
            {
                return x.Key == y.Key;
            }

            public int GetHashCode(ReusableBitmap obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Measures entries in KiB, the same unit as the maximum size passed to the constructor.
        /// </summary>
        internal class LruBmpCache : LruCache
        {
            public LruBmpCache(int size) : base(size)
            {

            }

            protected override void EntryRemoved(bool evicted, Java.Lang.Object key, Java.Lang.Object oldValue, Java.Lang.Object newValue)
            {
                // Adds the evicted bitmap's KiB to a counter kept on the singleton, because this
                // nested class has no state of its own.
                BitmapCache._instance._currentbytesOutOfCache += (oldValue as Bitmap).AllocationByteCount/ 1024;
                (oldValue as Bitmap).Dispose();
                oldValue = null;
                // Worked example with a 256 MiB heap: the threshold is 262144 / 16 = 16384 KiB, so
                // evicting four 4096 KiB bitmaps reaches it, resets the counter to 0 and runs both
                // collectors.
                if (BitmapCache._instance._currentbytesOutOfCache >= _instance._maxBytesOutOfCacheUntilGC)
                {
                    DebugPrinter.WriteLine("collect data out of buffer: " + BitmapCache._instance._currentbytesOutOfCache);
                    BitmapCache._instance._currentbytesOutOfCache = 0;
                    // The .NET collection frees managed wrappers first, and the Java collection
                    // then frees the native objects behind them.
                    System.GC.Collect();
                    JavaSystem.Gc();
                }
            }

            /// <summary>
            /// Example: a 1080x1920 ARGB_8888 bitmap is 8294400 bytes, which counts as 8100 KiB.
            /// </summary>
            protected override int SizeOf(Java.Lang.Object key, Java.Lang.Object value)
            {
                Bitmap bmp = (Bitmap)value;
                return bmp.ByteCount / 1024;
            }
        }

        /// <summary>
        /// KiB evicted since the last forced collection.
        /// </summary>
        int _currentbytesOutOfCache = 0;

        LruBmpCache _memoryCache;
        int _maxBytesOutOfCacheUntilGC;

        List<ReusableBitmap> _reusableBitmaps;
        /// <summary>
        /// Number of times each key is currently on screen; a key with no entry counts as 0.
        /// </summary>
        Dictionary<string, int> _bitmapDisplayRefCounter;

        BitmapCache()
        {
            // MaxMemory is in bytes, so dividing by 1024 gives KiB. The cache gets an eighth of
            // the heap and the GC threshold a sixteenth; on a 256 MiB heap that is 32768 KiB and
            // 16384 KiB.
            this._memoryCache = new LruBmpCache((int)((Java.Lang.Runtime.GetRuntime().MaxMemory() / 1024) / 8));
            this._maxBytesOutOfCacheUntilGC = (int)((Java.Lang.Runtime.GetRuntime().MaxMemory() / 1024) / 16);
            this._reusableBitmaps = new List<ReusableBitmap>();
            this._bitmapDisplayRefCounter = new Dictionary<string, int>();
        }

        public static BitmapCache Instance { get { return _instance; } }

        /// <summary>
        /// An existing entry for the key is kept, and the new bitmap is not stored.
        /// </summary>
        void AddBitmapToMemoryCache(string key, Bitmap bitmap)
        {
            if (GetBitmapFromMemCache(key) == null)
            {
                _memoryCache.Put(key, bitmap);
            }
        }

        Bitmap GetBitmapFromMemCache(string key)
        {
            return (Bitmap)_memoryCache.Get(key);
        }

        /// <summary>
        /// Checks whether the candidate's allocation can hold the decoded image. Example: OutWidth
        /// 2000, OutHeight 1000 and InSampleSize 2 give 1000x500; at ARGB_8888 that needs 2000000
        /// bytes, so the candidate fits if AllocationByteCount is at least that. InSampleSize must
        /// be at least 1, because the code divides by it.
        /// </summary>
        static bool CanUseForInBitmap(Bitmap candidate, BitmapFactory.Options targetOptions)
        {
            int width = targetOptions.OutWidth / targetOptions.InSampleSize;
            int height = targetOptions.OutHeight / targetOptions.InSampleSize;
            int byteCount = width * height * GetBytesPerPixel(candidate.GetConfig());
            return byteCount <= candidate.AllocationByteCount;
        }

        /// <summary>
        /// Any config not listed counts as one byte per pixel.
        /// </summary>
        static int GetBytesPerPixel(Bitmap.Config config)
        {
            if (config == Bitmap.Config.Argb8888)
            {
                return 4;
            }
            else if (config == Bitmap.Config.Rgb565)
            {
                return 2;
            }
            else if (config == Bitmap.Config.Argb4444)
            {
                return 2;
            }
            else if (config == Bitmap.Config.Alpha8)
            {
                return 1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Returns 0 for a key with no entry, which is how a bitmap that is off screen is
        /// recognised.
        /// </summary>
        int GetDisplayCount(string key)
        {
            int val;
            if (_bitmapDisplayRefCounter.TryGetValue(key, out val))
            {
                return val;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// An absent key is added with a count of 1. A key that is already present keeps its count,
        /// so repeated calls leave it at 1 instead of raising it.
        /// </summary>
        public void IncrementDisplayCount(string key)
        {
            lock (_bitmapDisplayRefCounter)
            {
                int val;
                if (_bitmapDisplayRefCounter.TryGetValue(key, out val))
                {
                    if (val == 0)
                        _bitmapDisplayRefCounter[key] = ++val;
                }
                else
                {
                    _bitmapDisplayRefCounter.Add(key, 1);
                }
            }
        }

        /// <summary>
        /// Removes the key at a count of 1 or less, so a key that has left the screen reads as 0
        /// again; unknown keys are ignored.
        /// </summary>
        public void DecrementDisplayCount(string key)
        {
            lock (_bitmapDisplayRefCounter)
            {
                int val;
                if (_bitmapDisplayRefCounter.TryGetValue(key, out val))
                {
                    if (val <= 1)
                    {
                        _bitmapDisplayRefCounter.Remove(key);
                    }
                    else
                    {
                        _bitmapDisplayRefCounter[key] = --val;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry that is off screen, still alive, mutable and large enough, and
        /// removes it from the set. Entries whose bitmap has been collected are removed on the way,
        /// and entries still on screen are kept. Returns null when nothing fits.
        /// </summary>
        public Bitmap GetBitmapFromReusableSet(BitmapFactory.Options options)
        {
            Bitmap bitmap = null;
            if (_reusableBitmaps != null && _reusableBitmaps.Count > 0)
            {
                lock (_reusableBitmaps)
                {
                    // A copy is enumerated, so entries can be removed from the set on the way.
                    foreach (var reusable in _reusableBitmaps.ToArray())
                    {
                        if (GetDisplayCount(reusable.Key) == 0)
                        {
                            Bitmap foundBmp;
                            if (reusable.WeakBitmap.TryGetTarget(out foundBmp))
                            {
                                DebugPrinter.WriteLine("free to reuse: " + reusable.Key);
                                if (foundBmp.IsMutable)
                                {
                                    if (CanUseForInBitmap(foundBmp, options))
                                    {
                                        bitmap = foundBmp;
                                        DebugPrinter.WriteLine("<><><><><> REUSED: " + reusable.Key + ", remainining: " + (_reusableBitmaps.Count - 1));
                                        _reusableBitmaps.Remove(reusable);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                _reusableBitmaps.Remove(reusable);
                            }
                        }
                        else
                        {
                            DebugPrinter.WriteLine("still busy: " + reusable.Key);
                        }
                    }
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Builds an android.resource URI from the package name and the resource id, and opens it
        /// twice because the loaders take two streams. The caller owns both streams. The returned
        /// path, such as "/123" for id 123, becomes the start of the cache key.
        /// </summary>
        string GetStreamsFromResource(Android.Content.Res.Resources r, int resId, out Stream s1, out Stream s2)
        {
            Android.Content.PM.PackageInfo pi = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationContext.PackageName, 0);
            var uri = Android.Net.Uri.Parse("android.resource://" + pi.PackageName + "/" + resId);
            s1 = Android.App.Application.Context.ContentResolver.OpenInputStream(uri);
            s2 = Android.App.Application.Context.ContentResolver.OpenInputStream(uri);
            return uri.Path;
        }

        public void PreLoadBitmap(Android.Content.Res.Resources r, int resId, Android.Graphics.Point p, bool topCrop = true)
        {
            Stream s1, s2;
            var basePath = GetStreamsFromResource(r, resId, out s1, out s2);

            // Example: path "/123" and Point(640, 480) give the key "/123640480".
            var imageKey = basePath + p.X.ToString() + p.Y.ToString();
            Bitmap bitmap;
            bitmap = GetBitmapFromMemCache(imageKey);
            if (bitmap == null)
            {
                // no cache found => load bitmap and put into memory
                if (topCrop)
                {
                    // Blocks the caller until decoding ends; a failure comes out of Result wrapped
                    // in an AggregateException.
                    bitmap = BitmapLoader.LoadScaledImgTopCropAsync(p.X, p.Y, s1, s2).Result;
                }
                else
                {
                    bitmap = BitmapLoader.LoadScaledImgAsync(p.X, p.Y, s1, s2).Result;
                }

                AddBitmapToMemoryCache(imageKey, bitmap);
            }
            else
            {
                // The loaders close the streams they read; a cached bitmap leaves them unread.
                s1.Dispose();
                s2.Dispose();
            }
        }

        public void PreLoadBitmap(Stream s1, Stream s2, string path, Android.Graphics.Point p, bool topCrop = true)
        {
            var imageKey = path + p.X.ToString() + p.Y.ToString();
            Bitmap bitmap;
            bitmap = GetBitmapFromMemCache(imageKey);
            if (bitmap == null)
            {
                // no cache found => load bitmap and put into memory
                if (topCrop)
                {
                    bitmap = BitmapLoader.LoadScaledImgTopCropAsync(p.X, p.Y, s1, s2).Result;
                }
                else
                {
                    bitmap = BitmapLoader.LoadScaledImgAsync(p.X, p.Y, s1, s2).Result;
                }

                AddBitmapToMemoryCache(imageKey, bitmap);
            }
            else
            {
                // The loaders close the streams they read; a cached bitmap leaves them unread.
                s1.Dispose();
                s2.Dispose();
            }
        }

        /// <summary>
        /// The loader opens the path itself, so there are no streams to close here.
        /// </summary>
        public void PreLoadBitmap(string path, Android.Graphics.Point p, bool topCrop = true)
        {
            var imageKey = path + p.X.ToString() + p.Y.ToString();
            Bitmap bitmap;
            bitmap = GetBitmapFromMemCache(imageKey);
            if (bitmap == null)
            {
                // no cache found => load bitmap and put into memory
                if (topCrop)
                {
                    bitmap = BitmapLoader.LoadScaledImgTopCropAsync(p.X, p.Y, path).Result;
                }
                else
                {
                    bitmap = BitmapLoader.LoadScaledImgAsync(p.X, p.Y, path).Result;
                }

                AddBitmapToMemoryCache(imageKey, bitmap);
            }
        }

        /// <summary>
        /// The URI path, such as "/123", stands in for a file path, and the stream overload closes
        /// both streams on a cache hit.
        /// </summary>
        public void LoadBitmap(int resId, Activity a, ImageView imageView, Android.Graphics.Point p, bool topCrop = true, bool sharePortLand = false, bool loadPlaceHolder = true)
        {
            Stream s1, s2;
            var basePath = GetStreamsFromResource(a.Resources, resId, out s1, out s2);
            LoadBitmap(s1, s2, basePath, a, imageView, p, topCrop, sharePortLand, loadPlaceHolder);
        }

        public void LoadBitmap(string path, Activity a, ImageView imageView, Android.Graphics.Point p, bool topCrop = true, bool sharePortLand = false, bool loadPlaceHolder = true)
        {
            string imageKey;

            // With sharePortLand the key is the path alone, so portrait and landscape sizes share
            // one cached bitmap.
            if (sharePortLand)
            {
                imageKey = path;
            }
            else
            {
                imageKey = path + p.X.ToString() + p.Y.ToString();
            }

            // The Tag records which key the view wants now. Calling LoadBitmap again on the same
            // view, for example a recycled list row, overwrites it, so a slower earlier load that
            // finishes later does not replace the newer image.
            imageView.Tag = imageKey;

            Bitmap bitmap;
            bitmap = GetBitmapFromMemCache(imageKey);
            if (bitmap != null)
            {
                imageView.SetImageBitmap(bitmap);
                this.BitmapLoaded?.Invoke(path);
            }
            else
            {
                // Saved so the Center scaling used for the placeholder can be undone once loading
                // ends.
                var originalScaleType = imageView.GetScaleType();
                if (loadPlaceHolder)
                {
                    imageView.SetScaleType(ImageView.ScaleType.Center);
                    imageView.SetImageResource(Resource.Drawable.ic_refresh_white_48dp);
                }
                // StartNew with an async lambda returns a Task<Task> that nobody awaits, so a
                // failed decode is caught inside and ends like one that gives no bitmap: the
                // placeholder is replaced and BitmapLoaded is raised. The view is given the bitmap
                // only if its Tag still asks for this key.
                Task.Factory.StartNew(async () => {
                    try
                    {
                        if (topCrop)
                        {
                            bitmap = await BitmapLoader.LoadScaledImgTopCropAsync(p.X, p.Y, path);
                        }
                        else
                        {
                            bitmap = await BitmapLoader.LoadScaledImgAsync(p.X, p.Y, path);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    // switch to UI thread
                    a.RunOnUiThread(() => {
                        this.BitmapLoaded?.Invoke(path);
                        imageView.SetScaleType(originalScaleType);
                        if (imageView.Tag?.ToString() == imageKey)
                            imageView.SetImageBitmap(bitmap);
                    });
                    // Runs on the background thread right after the UI work is posted. A failed or
                    // null decode is not cached, so the next call tries again.
                    if (bitmap != null)
                        AddBitmapToMemoryCache(imageKey, bitmap);
                });
            }
        }

        /// <summary>
        /// This overload consumes s1 and s2 only on a cache miss. On a hit they are closed unread.
        /// </summary>
        public void LoadBitmap(Stream s1, Stream s2, string path, Activity a, ImageView imageView, Android.Graphics.Point p, bool topCrop = true, bool sharePortLand = false, bool loadPlaceHolder = true)
        {
            string imageKey;

            if (sharePortLand)
            {
                imageKey = path;
            }
            else
            {
                imageKey = path + p.X.ToString() + p.Y.ToString();
            }

            imageView.Tag = imageKey;

            Bitmap bitmap;
            bitmap = GetBitmapFromMemCache(imageKey);
            if (bitmap != null)
            {
                s1.Dispose();
                s2.Dispose();
                imageView.SetImageBitmap(bitmap);
                this.BitmapLoaded?.Invoke(path);
            }
            else
            {
                var originalScaleType = imageView.GetScaleType();
                if (loadPlaceHolder)
                {
                    imageView.SetScaleType(ImageView.ScaleType.Center);
                    imageView.SetImageResource(Resource.Drawable.ic_refresh_white_48dp);
                }
                // Works like the path overload: failures are swallowed, the view's Tag decides
                // whether it gets the bitmap, and only a non-null bitmap is cached.
                Task.Factory.StartNew(async () => {
                    try
                    {
                        if (topCrop)
                        {
                            bitmap = await BitmapLoader.LoadScaledImgTopCropAsync(p.X, p.Y, s1, s2);
                        }
                        else
                        {
                            bitmap = await BitmapLoader.LoadScaledImgAsync(p.X, p.Y, s1, s2);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    // switch to UI thread
                    a.RunOnUiThread(() => {
                        this.BitmapLoaded?.Invoke(path);
                        imageView.SetScaleType(originalScaleType);
                        if (imageView.Tag?.ToString() == imageKey)
                            imageView.SetImageBitmap(bitmap);
                    });
                    if (bitmap != null)
                        AddBitmapToMemoryCache(imageKey, bitmap);
                });
            }
        }
    }
}

/*
 * Loads library pictures into an ImageView through the shared BitmapCache and listens for its
 * BitmapLoaded event, which passes the path of each finished load. HeldFile blocks every read
 * until the test releases it, so an older load can be made to end after a newer one. The first
 * test checks that the view keeps the newer picture; the second, for the path and the stream
 * overloads, checks that an unreadable file still raises the event and leaves a BitmapDrawable
 * without a bitmap. Each test removes its handler in finally, so the shared cache keeps none of
 * them.
 */
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Xunit;

namespace SolbeNor.Tests
{
    /// <summary>Library pictures loaded into an image view of a screen, from files and from streams as from the assets.</summary>
    public class BitmapCacheTests
    {
        static readonly string Images = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "Data", "durolib", "images");

        /// <summary>A picture's file that gives its bytes only once the test releases it, as a large one still being read.</summary>
        sealed class HeldFile : FileStream
        {
            readonly ManualResetEventSlim _release;

            public HeldFile(string path, ManualResetEventSlim release) : base(path, FileMode.Open, FileAccess.Read)
            {
                _release = release;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Blocks the thread that reads the picture, not the test, until release is set;
                // without Set the load would wait forever.
                _release.Wait();
                return base.Read(buffer, offset, count);
            }
        }

        [Fact]
        public void AViewGivenAnotherPictureKeepsItWhenTheOlderLoadEndsLater()
        {
            var activity = new Activity();
            var view = new ImageView(activity);
            var p = new Point(120, 120);
            string older = System.IO.Path.Combine(Images, "carrots.png"), newer = System.IO.Path.Combine(Images, "potatoes.png");
            // The newer picture is preloaded so it is ready while the older one is still held.
            BitmapCache.Instance.PreLoadBitmap(File.OpenRead(newer), File.OpenRead(newer), newer, p, false);

            using (var release = new ManualResetEventSlim())
            using (var loaded = new ManualResetEventSlim())
            {
                BitmapCache.BitmapLoadedDelegate handler = path => { if (path == older) loaded.Set(); };
                BitmapCache.Instance.BitmapLoaded += handler;
                try
                {
                    BitmapCache.Instance.LoadBitmap(new HeldFile(older, release), File.OpenRead(older), older, activity, view, p, false, false, false);
                    BitmapCache.Instance.LoadBitmap(File.OpenRead(newer), File.OpenRead(newer), newer, activity, view, p, false, false, false);
                    // The drawable after both calls; the older load, released only now, must not
                    // replace it.
                    var shown = view.Drawable;
                    release.Set();

                    Assert.True(loaded.Wait(5000));
                    // SpinUntil returning false means the drawable did not change within 500 ms.
                    Assert.False(SpinWait.SpinUntil(() => view.Drawable != shown, 500));
                }
                finally
                {
                    BitmapCache.Instance.BitmapLoaded -= handler;
                }
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void APictureThatCannotBeReadEndsItsLoadWithNoticeAndNoPicture(bool fromStreams)
        {
            var activity = new Activity();
            var view = new ImageView(activity);
            var p = new Point(120, 120);
            // A file of the library that is no picture (a download cut short), cropped as the intro does.
            string broken = System.IO.Path.Combine(TestHome.Personal, "broken" + fromStreams + ".png");
            File.WriteAllText(broken, "not a picture");

            using (var loaded = new ManualResetEventSlim())
            {
                BitmapCache.BitmapLoadedDelegate handler = path => { if (path == broken) loaded.Set(); };
                BitmapCache.Instance.BitmapLoaded += handler;
                try
                {
                    if (fromStreams)
                        BitmapCache.Instance.LoadBitmap(File.OpenRead(broken), File.OpenRead(broken), broken, activity, view, p, true, false, false);
                    else
                        BitmapCache.Instance.LoadBitmap(broken, activity, view, p, true, false, false);

                    Assert.True(loaded.Wait(5000));
                    // The load must end with a BitmapDrawable whose bitmap is null, within five
                    // seconds.
                    Assert.True(SpinWait.SpinUntil(() => view.Drawable is BitmapDrawable shown && shown.Bitmap == null, 5000));
                }
                finally
                {
                    BitmapCache.Instance.BitmapLoaded -= handler;
                }
            }
        }
    }
}

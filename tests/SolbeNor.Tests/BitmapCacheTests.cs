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

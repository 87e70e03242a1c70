// Stand-in for android.view.animation.Animation and AnimationUtils.
using System;
using Android.Content;
using Android.Content.Res;

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object
	{
		/// <summary>Delay before the animation starts, in milliseconds.</summary>
		public long StartOffset { get; set; }

		/// <summary>How long it runs, in milliseconds (android:duration of its anim file).</summary>
		internal long Duration { get; set; }

		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		/// <summary>There are no frames to show: the animation ends on the main thread after its offset and duration.</summary>
		internal void Start()
		{
			Android.OS.MainThread.PostDelayed(() => AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this)), StartOffset + Duration, this);
		}

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs(Animation animation)
			{
				Animation = animation;
			}

			public Animation Animation { get; }
		}
	}

	/// <summary>Loads animations from the anim files in Resources/anim; a set lasts as long as its longest part.</summary>
	public static class AnimationUtils
	{
		public static Animation LoadAnimation(Context context, int id)
		{
			var doc = ResourceTable.XmlOf(id);
			if (doc == null)
				throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (anim)");
			long duration = 0;
			foreach (var e in doc.Root.DescendantsAndSelf())
			{
				var a = new Android.Util.XmlAttributes(e);
				duration = Math.Max(duration, a.Int("startOffset", 0) + a.Int("duration", 0));
			}
			return new Animation { Duration = duration };
		}
	}
}

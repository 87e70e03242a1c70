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

		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		internal void RunToEnd()
		{
			AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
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

	/// <summary>Loads animations from anim resources. No anim resources are loaded on this machine yet.</summary>
	public static class AnimationUtils
	{
		public static Animation LoadAnimation(Context context, int id)
		{
			throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (anim)");
		}
	}
}

// Stand-in for android.app.Notification and PendingIntent: what the status bar shows and what a tap on it sends.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.App
{
	/// <summary>
	/// The PendingIntent factories ignore the context, request code and flags and always build a
	/// new object, unlike Android, which reuses the pending intent for an equal intent and request
	/// code.
	/// </summary>
	public sealed class Notification : Java.Lang.Object
	{
		public string ContentTitle { get; internal set; }
		public Java.Lang.ICharSequence ContentText { get; internal set; }
		public string BigContentTitle { get; internal set; }
		public Java.Lang.ICharSequence BigText { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
		public int Priority { get; internal set; }
		public int Visibility { get; internal set; }
		public int Color { get; internal set; }
		public int SmallIcon { get; internal set; }
		public Bitmap LargeIcon { get; internal set; }
		public IList<KeyValuePair<string, PendingIntent>> Actions { get; } = new List<KeyValuePair<string, PendingIntent>>();
	}

	public enum NotificationPriority
	{
		Max = 2,
	}

	public sealed class PendingIntent : Java.Lang.Object
	{
		PendingIntent(string kind, Intent intent)
		{
			Kind = kind;
			Intent = intent;
		}

		/// <summary>"activity" or "broadcast": how the intent is sent when the pending intent fires.</summary>
		public string Kind { get; }

		public Intent Intent { get; }

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent("activity", intent);
		}

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent("broadcast", intent);
		}
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 134217728,
	}
}

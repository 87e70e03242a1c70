// Stand-in for the support library's NotificationCompat: builds the notifications a foreground service shows.
using Android.App;
using Android.Content;
using Android.Graphics;
using Java.Lang;

namespace Android.Support.V4.App
{
	public static class NotificationCompat
	{
		public const int PriorityMax = 2;
		public const int VisibilityPublic = 1;

		public class Builder : Java.Lang.Object
		{
			readonly Notification _n = new Notification();

			public Builder(Context context)
			{
			}

			public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
			public Builder SetPriority(int pri) { _n.Priority = pri; return this; }
			public Builder SetVisibility(int visibility) { _n.Visibility = visibility; return this; }
			public Builder SetContentTitle(string title) { _n.ContentTitle = title; return this; }
			public Builder SetContentText(string text) { _n.ContentText = text == null ? null : new Java.Lang.String(text); return this; }
			public Builder SetContentText(ICharSequence text) { _n.ContentText = text; return this; }
			public Builder SetColor(int argb) { _n.Color = argb; return this; }
			public Builder SetLargeIcon(Bitmap icon) { _n.LargeIcon = icon; return this; }
			public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }

			public Builder SetStyle(Style style)
			{
				style.ApplyTo(_n);
				return this;
			}

			public Builder AddAction(int icon, string title, PendingIntent intent)
			{
				// The icon is dropped here, unlike the support library, which keeps it with the
				// action.
				_n.Actions.Add(new System.Collections.Generic.KeyValuePair<string, PendingIntent>(title, intent));
				return this;
			}

			public Notification Build()
			{
				// Returns the same Notification on each call, so later setters change it; the
				// support library builds a new one each time.
				return _n;
			}
		}

		public abstract class Style : Java.Lang.Object
		{
			internal abstract void ApplyTo(Notification n);
		}

		public class BigTextStyle : Style
		{
			ICharSequence _bigText;
			string _title;

			public BigTextStyle BigText(ICharSequence cs)
			{
				_bigText = cs;
				return this;
			}

			public BigTextStyle SetBigContentTitle(string title)
			{
				_title = title;
				return this;
			}

			internal override void ApplyTo(Notification n)
			{
				n.BigText = _bigText;
				n.BigContentTitle = _title;
			}
		}
	}
}

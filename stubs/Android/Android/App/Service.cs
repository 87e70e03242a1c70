// Stand-in for android.app.Service: a component that runs without a screen, possibly in the foreground.
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
	public abstract class Service : ContextWrapper
	{
		/// <summary>The notification shown while the service runs in the foreground, else null.</summary>
		public Notification ForegroundNotification { get; private set; }

		public int ForegroundNotificationId { get; private set; }

		public virtual void OnCreate()
		{
		}

		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			return StartCommandResult.Sticky;
		}

		public abstract IBinder OnBind(Intent intent);

		public virtual void OnDestroy()
		{
		}

		public void StartForeground(int id, Notification notification)
		{
			ForegroundNotificationId = id;
			ForegroundNotification = notification;
		}

		public void StopForeground(bool removeNotification)
		{
			if (removeNotification)
				ForegroundNotification = null;
		}
	}

	public enum StartCommandResult
	{
		Sticky = 1,
		NotSticky = 2,
		RedeliverIntent = 3,
	}

	[Flags]
	public enum StartCommandFlags
	{
		Redelivery = 1,
		Retry = 2,
	}
}

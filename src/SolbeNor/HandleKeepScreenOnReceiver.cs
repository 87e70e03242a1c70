using Android.App;
using Android.Content;

namespace SolbeNor
{
	/// <summary>
	/// Keeps the screen of one activity on while the phone is charging. The activity registers it
	/// in OnCreate and unregisters it in OnDestroy.
	/// </summary>
	public class HandleKeepScreenOnReceiver : BroadcastReceiver
	{
		private Activity _activity;

		private HandleKeepScreenOnReceiver(Activity activity)
		{
			_activity = activity;
		}

		/// <summary>
		/// The power broadcasts only tell of changes, so the current charging state is applied at
		/// once.
		/// </summary>
		public static HandleKeepScreenOnReceiver RegisterReceivers(Activity activity)
		{
			var receiver = new HandleKeepScreenOnReceiver(activity);
			IntentFilter filter = new IntentFilter(Intent.ActionPowerConnected);
			filter.AddAction(Intent.ActionPowerDisconnected);
			activity.RegisterReceiver(receiver, filter);
			receiver.KeepScreenOn(Utils.IsCharging(activity));
			return receiver;
		}

		public override void OnReceive(Context context, Intent intent)
		{
			switch (intent.Action)
			{
				case Intent.ActionPowerConnected:
					KeepScreenOn(true);
					break;
				case Intent.ActionPowerDisconnected:
					KeepScreenOn(false);
					break;
			}
		}

		/// <summary>
		/// Works on the decor view, not on the window flag, so the flag the cook screen sets for
		/// itself is left as it is.
		/// </summary>
		private void KeepScreenOn(bool on)
		{
			_activity.Window.DecorView.KeepScreenOn = on;
		}
	}
}

// Stand-in for the support library's LocalBroadcastManager: broadcasts within the app's own process.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Support.V4.Content
{
	public sealed class LocalBroadcastManager : Java.Lang.Object
	{
		static readonly LocalBroadcastManager _instance = new LocalBroadcastManager();

		readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> _receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

		LocalBroadcastManager()
		{
		}

		public static LocalBroadcastManager GetInstance(Context context)
		{
			return _instance;
		}

		public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (_receivers)
				_receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
		}

		public void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (_receivers)
				_receivers.RemoveAll(r => r.Key == receiver);
		}

		/// <summary>Delivers the intent on the main thread to every receiver whose filter matches; false if none does.</summary>
		public bool SendBroadcast(Intent intent)
		{
			List<BroadcastReceiver> targets;
			lock (_receivers)
				targets = _receivers.FindAll(r => r.Value.Matches(intent)).ConvertAll(r => r.Key);
			foreach (var receiver in targets)
				MainThread.Post(() => receiver.OnReceive(Android.App.Application.Context, intent));
			return targets.Count > 0;
		}
	}
}

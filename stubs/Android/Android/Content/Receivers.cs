// Stand-in for android.content.BroadcastReceiver and IntentFilter: who receives which broadcasts.
using System.Collections.Generic;

namespace Android.Content
{
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public class IntentFilter : Java.Lang.Object
	{
		readonly List<string> _actions = new List<string>();

		public IntentFilter()
		{
		}

		public IntentFilter(string action)
		{
			AddAction(action);
		}

		public void AddAction(string action)
		{
			_actions.Add(action);
		}

		internal bool Matches(Intent intent)
		{
			// Only the action is compared, whereas Android's IntentFilter also matches data and
			// categories.
			return intent.Action != null && _actions.Contains(intent.Action);
		}
	}

	public interface IServiceConnection : Android.Runtime.IJavaObject
	{
		void OnServiceConnected(ComponentName name, Android.OS.IBinder service);
		void OnServiceDisconnected(ComponentName name);
	}
}

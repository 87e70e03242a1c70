/*
 * Completes CookActivity's binding. On connect it hands over the CookServiceBinder, marks the
 * activity bound and calls Bound(); on disconnect it only clears IsBound.
 */
using System;
using Android.Content;
using Android.OS;

namespace SolbeNor
{
    public class CookServiceConnection : Java.Lang.Object, IServiceConnection
	{
		private CookActivity _cookActivity;
		public CookServiceConnection(CookActivity a)
		{
			_cookActivity = a;
		}

		public void OnServiceConnected(ComponentName name, IBinder service)
		{
			var serviceBinder = service as CookServiceBinder;
			if (serviceBinder != null)
			{
				_cookActivity.Binder = serviceBinder;
				_cookActivity.IsBound = true;
				_cookActivity.Bound();
			}
		}

		public void OnServiceDisconnected(ComponentName name)
		{
			_cookActivity.IsBound = false;
		}
	}
}

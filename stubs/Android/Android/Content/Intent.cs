// Stand-in for android.content.Intent: an action, a target component, flags and extras.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
		public const string ActionPowerConnected = "android.intent.action.ACTION_POWER_CONNECTED";
		public const string ActionPowerDisconnected = "android.intent.action.ACTION_POWER_DISCONNECTED";

		Bundle _extras;

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(Context packageContext, Type type)
		{
			Component = new ComponentName(packageContext.PackageName, type);
		}

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public ComponentName Component { get; set; }

		public ActivityFlags Flags { get; set; }

		/// <summary>A copy of the extras, or null if none were put.</summary>
		public Bundle Extras { get { return _extras == null ? null : new Bundle(_extras); } }

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		Intent Put(string name, object value)
		{
			if (_extras == null)
				_extras = new Bundle();
			_extras.Put(name, value);
			return this;
		}

		T Get<T>(string name, T defaultValue)
		{
			return _extras == null ? defaultValue : _extras.Get(name, defaultValue);
		}

		public Intent PutExtra(string name, string value) { return Put(name, value); }
		public Intent PutExtra(string name, bool value) { return Put(name, value); }
		public Intent PutExtra(string name, int value) { return Put(name, value); }
		public Intent PutExtra(string name, long value) { return Put(name, value); }
		public Intent PutExtra(string name, float value) { return Put(name, value); }

		public Intent PutStringArrayListExtra(string name, IList<string> value)
		{
			return Put(name, value == null ? null : new List<string>(value));
		}

		public string GetStringExtra(string name) { return Get<string>(name, null); }
		public bool GetBooleanExtra(string name, bool defaultValue) { return Get(name, defaultValue); }
		public int GetIntExtra(string name, int defaultValue) { return Get(name, defaultValue); }
		public float GetFloatExtra(string name, float defaultValue) { return Get(name, defaultValue); }
		public IList<string> GetStringArrayListExtra(string name) { return Get<List<string>>(name, null); }
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearTask = 32768,
		ReorderToFront = 131072,
		ClearTop = 67108864,
		NewTask = 268435456,
		SingleTop = 536870912,
	}

	/// <summary>The class an intent is addressed to.</summary>
	public sealed class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, Type type)
		{
			PackageName = pkg;
			Type = type;
		}

		public string PackageName { get; }

		/// <summary>
		/// ClassName here is the .NET type's full name, whereas on Android it is the name of the
		/// Java class that the component is registered under.
		/// </summary>
		public string ClassName { get { return Type.FullName; } }

		/// <summary>The .NET class of the component, for the runtime host to create.</summary>
		internal Type Type { get; }
	}
}

// Stand-in for android.content.Context: the app's handle on the system (storage, services, receivers, components).
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string AudioService = "audio";
		public const string BluetoothService = "bluetooth";
		public const string ConnectivityService = "connectivity";

		/// <summary>Where this machine keeps what Android keeps on the device's flash (the device program names the folder).</summary>
		internal static string StorageRoot { get; set; } = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.DoNotVerify), "android");

		/// <summary>The app's private folder, /data/data/&lt;package&gt;.</summary>
		internal static string DataDir { get { return Path.Combine(StorageRoot, "data", Manifest.Package); } }

		static readonly Resources _resources = new Resources();
		static readonly AssetManager _assets = new AssetManager();
		static readonly PackageManager _packageManager = new PackageManager();
		static readonly ContentResolver _contentResolver = new ContentResolver();
		static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();
		static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> _receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

		/// <summary>
		/// Activities and services the app asked for, in order, for the runtime host to act on;
		/// each entry is the request's kind ("startActivity", "startService", "stopService",
		/// "bindService", "unbindService") with its intent or connection.
		/// </summary>
		internal static readonly Queue<KeyValuePair<string, object>> SystemRequests = new Queue<KeyValuePair<string, object>>();

		public string PackageName { get { return Manifest.Package; } }

		public Context ApplicationContext { get { return Application.Context; } }

		public Resources Resources { get { return _resources; } }

		public AssetManager Assets { get { return _assets; } }

		public PackageManager PackageManager { get { return _packageManager; } }

		public ContentResolver ContentResolver { get { return _contentResolver; } }

		public Java.IO.File CacheDir { get { return AppFolder(Path.Combine(DataDir, "cache")); } }

		/// <summary>The folder of the APK expansion files (OBB).</summary>
		public Java.IO.File ObbDir { get { return AppFolder(Path.Combine(StorageRoot, "sdcard", "Android", "obb", PackageName)); } }

		static Java.IO.File AppFolder(string path)
		{
			Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}

		public Java.Lang.Object GetSystemService(string name)
		{
			lock (_services)
			{
				if (!_services.TryGetValue(name, out var service))
				{
					switch (name)
					{
						case AudioService:
							service = new Android.Media.AudioManager();
							break;
						case BluetoothService:
							service = new Android.Bluetooth.BluetoothManager();
							break;
						case ConnectivityService:
							service = new Android.Net.ConnectivityManager();
							break;
						default:
							return null;
					}
					_services.Add(name, service);
				}
				return service;
			}
		}

		/// <summary>
		/// Registers the receiver for broadcasts matching the filter and returns the sticky
		/// broadcast that matches, if any: the battery state is the only one.
		/// </summary>
		public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			if (receiver != null)
			{
				lock (_receivers)
				{
					_receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
				}
			}
			var battery = BatteryChanged();
			return filter.Matches(battery) ? battery : null;
		}

		/// <summary>
		/// The battery broadcast of this machine: plugged to AC if a mains supply is online (or if
		/// the kernel lists no power supply, as on a desktop), to USB if a USB supply is, else 0.
		/// </summary>
		static Intent BatteryChanged()
		{
			int plugged = 0;
			const string supplies = "/sys/class/power_supply";
			string[] dirs = Directory.Exists(supplies) ? Directory.GetDirectories(supplies) : new string[0];
			if (dirs.Length == 0)
				plugged = (int)Android.OS.BatteryPlugged.Ac;
			foreach (var dir in dirs)
			{
				string type = ReadLine(Path.Combine(dir, "type"));
				if (ReadLine(Path.Combine(dir, "online")) != "1")
					continue;
				if (type == "Mains")
					plugged = (int)Android.OS.BatteryPlugged.Ac;
				else if (type == "USB" && plugged == 0)
					plugged = (int)Android.OS.BatteryPlugged.Usb;
			}
			return new Intent(Intent.ActionBatteryChanged).PutExtra(Android.OS.BatteryManager.ExtraPlugged, plugged);
		}

		static string ReadLine(string path)
		{
			try
			{
				return File.ReadAllText(path).Trim();
			}
			catch (SystemException)
			{
				return null;
			}
		}

		/// <summary>A broadcast of the system (e.g. the Bluetooth state) to the registered receivers, on the main thread.</summary>
		internal static void SendSystemBroadcast(Intent intent)
		{
			List<BroadcastReceiver> targets;
			lock (_receivers)
				targets = _receivers.FindAll(r => r.Value.Matches(intent)).ConvertAll(r => r.Key);
			foreach (var receiver in targets)
				Android.OS.MainThread.Post(() => receiver.OnReceive(Application.Context, intent));
		}

		public void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (_receivers)
			{
				if (_receivers.RemoveAll(r => r.Key == receiver) == 0)
				{
					throw new ArgumentException("Receiver not registered: " + receiver);
				}
			}
		}

		/// <summary>Queues the request; the runtime host acts on it after the current message of the main thread.</summary>
		static void Request(string kind, object what)
		{
			lock (SystemRequests)
			{
				SystemRequests.Enqueue(new KeyValuePair<string, object>(kind, what));
			}
			Android.OS.MainThread.Post(() => { });
		}

		public void StartActivity(Intent intent)
		{
			Request("startActivity", intent);
		}

		public void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}

		public ComponentName StartService(Intent service)
		{
			Request("startService", service);
			return service.Component;
		}

		public bool StopService(Intent name)
		{
			Request("stopService", name);
			return true;
		}

		public bool BindService(Intent service, IServiceConnection conn, Bind flags)
		{
			Request("bindService", new KeyValuePair<Intent, IServiceConnection>(service, conn));
			return true;
		}

		public void UnbindService(IServiceConnection conn)
		{
			Request("unbindService", conn);
		}
	}

	/// <summary>A context that is a component of the app (activity, service, application).</summary>
	public abstract class ContextWrapper : Context
	{
		public Context BaseContext { get { return Application.Context; } }
	}

	[Flags]
	public enum Bind
	{
		AutoCreate = 1,
	}
}

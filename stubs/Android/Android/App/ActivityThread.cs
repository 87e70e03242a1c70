// Stand-in for the Android system's activity and service managers and the app process's main loop (ActivityThread).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
	/// <summary>
	/// Runs the app as Android does, on the main thread: starts, stops and finishes its activities
	/// in one task (a back stack) in Android's lifecycle order, honours their launch modes and
	/// the intents' flags, runs its services, and after each message lays out what is shown.
	/// The device program starts it and drives it with the user's actions.
	/// </summary>
	internal static class ActivityThread
	{
		internal sealed class ServiceRecord
		{
			public Service Service;
			public bool Started;
			public IBinder Binder;
			public readonly List<IServiceConnection> Connections = new List<IServiceConnection>();
		}

		/// <summary>The task's activities, the bottom first.</summary>
		internal static readonly List<Activity> Stack = new List<Activity>();

		internal static readonly Dictionary<Type, ServiceRecord> Services = new Dictionary<Type, ServiceRecord>();

		/// <summary>What the system did outside the app (a web page opened, a crash), for the device program to show.</summary>
		internal static readonly List<string> Events = new List<string>();

		/// <summary>True while the user is on the home screen with the task stopped behind it.</summary>
		internal static bool InBackground { get; private set; }

		internal static Assembly App { get; private set; }

		static int _startId;

		/// <summary>The activity the user sees, or null (home screen).</summary>
		internal static Activity Foreground
		{
			get
			{
				var top = Stack.LastOrDefault();
				return !InBackground && top != null && top.State == ActivityState.Resumed ? top : null;
			}
		}

		/// <summary>
		/// Starts the app process: its data in dataFolder (the app's files folder is the personal
		/// folder .NET gives, $HOME/Documents there), the device's locale, the resource table, the
		/// main thread; then the launcher starts the activity marked MainLauncher.
		/// </summary>
		public static void Start(Assembly app, string dataFolder, CultureInfo locale)
		{
			App = app;
			Context.StorageRoot = Path.GetFullPath(dataFolder);
			string home = Context.DataDir;
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			System.Environment.SetEnvironmentVariable("HOME", home);
			System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = locale;
			CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = locale;
			ResourceTable.Load(app);
			Application.Context = new Application();
			MainThread.Crashed = e => Record("crash: " + e);
			MainThread.AfterMessage = AfterMessage;
			MainThread.MarkIdleBaseline();
			MainThread.Start();
			MainThread.Invoke(Launch);
		}

		internal static void Record(string e)
		{
			lock (Events)
				Events.Add(e);
		}

		internal static Type LauncherActivity
		{
			get { return App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true); }
		}

		/// <summary>The app's icon on the home screen: back to its task, or a new task from the launcher activity.</summary>
		internal static void Launch()
		{
			if (Stack.Count > 0)
			{
				InBackground = false;
				MoveTo(Stack.Last(), ActivityState.Resumed);
				return;
			}
			var intent = new Intent(Application.Context, LauncherActivity) { Action = "android.intent.action.MAIN" };
			StartActivity(intent.AddFlags(ActivityFlags.NewTask));
		}

		/// <summary>The task is swept from the recent apps: its activities finish (the process and its statics stay, as Android keeps it cached).</summary>
		internal static void CloseTask()
		{
			foreach (var a in Stack)
				a.Finish();
		}

		/// <summary>The Home key: the task stops behind the home screen.</summary>
		internal static void Home()
		{
			if (Stack.Count > 0)
				MoveTo(Stack.Last(), ActivityState.Stopped);
			InBackground = true;
		}

		static void AfterMessage()
		{
			ProcessRequests();
			ProcessFinishing();
			var a = Foreground;
			if (a == null)
				return;
			var screen = a.Resources.DisplayMetrics;
			View.LayoutTree(a.Window.DecorView, screen.WidthPixels, screen.HeightPixels);
			foreach (var dialog in ShownDialogs(a))
			{
				View.LayoutTree(dialog.ContentView, screen.WidthPixels, screen.HeightPixels);
				if (dialog is AlertDialog alert)
				{
					View.LayoutTree(alert.CustomTitle, screen.WidthPixels, screen.HeightPixels);
					View.LayoutTree(alert.List, screen.WidthPixels, screen.HeightPixels);
				}
			}
		}

		internal static List<Dialog> ShownDialogs(Activity a)
		{
			lock (Dialog.Shown)
				return Dialog.Shown.Where(d => d.Context == a).ToList();
		}

		static void ProcessRequests()
		{
			while (true)
			{
				KeyValuePair<string, object> r;
				lock (Context.SystemRequests)
				{
					if (Context.SystemRequests.Count == 0)
						return;
					r = Context.SystemRequests.Dequeue();
				}
				switch (r.Key)
				{
					case "startActivity":
						StartActivity((Intent)r.Value);
						break;
					case "startService":
						StartService((Intent)r.Value);
						break;
					case "stopService":
						StopService((Intent)r.Value);
						break;
					case "bindService":
						var bind = (KeyValuePair<Intent, IServiceConnection>)r.Value;
						BindService(bind.Key, bind.Value);
						break;
					case "unbindService":
						UnbindService((IServiceConnection)r.Value);
						break;
				}
			}
		}

		#region activities

		static ActivityAttribute AttributeOf(Type type)
		{
			return type.GetCustomAttribute<ActivityAttribute>(false) ?? new ActivityAttribute();
		}

		/// <summary>
		/// An intent for an activity of the app, with its launch mode and flags: a new task
		/// replaces the old one (NewTask|ClearTask); a single-task activity or ClearTop goes back
		/// to the running instance (finishing those above it); ReorderToFront brings the running
		/// instance forward; single-top reuses the top one. An intent for no app component (a web
		/// page) is left to the system.
		/// </summary>
		static void StartActivity(Intent intent)
		{
			var type = intent.Component?.Type;
			if (type == null || !typeof(Activity).IsAssignableFrom(type))
			{
				if (intent.Action == Intent.ActionView && intent.Data != null)
					Record("open " + intent.Data);
				else
					Record("system: " + (intent.Action ?? intent.Component?.ClassName));
				return;
			}
			InBackground = false;
			var attr = AttributeOf(type);
			var flags = intent.Flags;
			var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
			var top = Stack.LastOrDefault(a => !a.IsFinishing);
			bool singleTop = flags.HasFlag(ActivityFlags.SingleTop) || attr.LaunchMode == LaunchMode.SingleTop;
			if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
			{
				foreach (var a in Stack)
					a.Finish();
				LaunchNew(type, intent);
			}
			else if (existing != null && (attr.LaunchMode == LaunchMode.SingleTask || flags.HasFlag(ActivityFlags.ClearTop)))
			{
				foreach (var a in Stack.Skip(Stack.IndexOf(existing) + 1))
					a.Finish();
				if (attr.LaunchMode == LaunchMode.SingleTask || singleTop)
					DeliverNewIntent(existing, intent);
				else
				{
					existing.Finish();
					LaunchNew(type, intent);
				}
			}
			else if (existing != null && flags.HasFlag(ActivityFlags.ReorderToFront))
				DeliverNewIntent(existing, intent);
			else if (singleTop && top != null && top.GetType() == type)
				DeliverNewIntent(top, intent);
			else
				LaunchNew(type, intent);
		}

		static void LaunchNew(Type type, Intent intent)
		{
			var prev = Stack.LastOrDefault();
			if (prev != null)
				MoveTo(prev, ActivityState.Paused);
			var a = (Activity)Activator.CreateInstance(type);
			a.Intent = intent;
			Stack.Add(a);
			Create(a);
			if (a.IsFinishing)
			{
				Destroy(a, false);
				if (prev != null && prev == Stack.LastOrDefault())
					MoveTo(prev, ActivityState.Resumed);
				return;
			}
			MoveTo(a, ActivityState.Resumed);
			if (prev != null)
				LeaveBehind(prev);
		}

		/// <summary>The theme of its manifest entry (or the application's) is set before OnCreate.</summary>
		static void Create(Activity a)
		{
			int theme = ResourceTable.Resolve(AttributeOf(a.GetType()).Theme ?? Manifest.Theme);
			if (theme != 0)
				a.SetTheme(theme);
			a.PerformCreate();
		}

		/// <summary>The running activity comes to the top and gets the intent through OnNewIntent.</summary>
		static void DeliverNewIntent(Activity a, Intent intent)
		{
			var top = Stack.Last();
			if (a == top)
			{
				MoveTo(a, ActivityState.Paused);
				a.PerformNewIntent(intent);
				MoveTo(a, ActivityState.Resumed);
				return;
			}
			MoveTo(top, ActivityState.Paused);
			Stack.Remove(a);
			Stack.Add(a);
			if (a.State == ActivityState.Resumed)
				MoveTo(a, ActivityState.Paused);
			a.PerformNewIntent(intent);
			MoveTo(a, ActivityState.Resumed);
			LeaveBehind(top);
		}

		/// <summary>An activity another one now covers stops; one without history (or finishing) is destroyed.</summary>
		static void LeaveBehind(Activity a)
		{
			MoveTo(a, ActivityState.Stopped);
			if (AttributeOf(a.GetType()).NoHistory || a.IsFinishing)
				Destroy(a, false);
		}

		static void Destroy(Activity a, bool recreating)
		{
			if (a.State != ActivityState.Created)
				MoveTo(a, ActivityState.Stopped);
			a.PerformDestroy(recreating);
			Stack.Remove(a);
		}

		/// <summary>Finished activities leave: the one below a finished top comes back first, as on Android.</summary>
		static void ProcessFinishing()
		{
			foreach (var a in Stack.Where(x => x.IsFinishing).Reverse().ToList())
			{
				bool wasTop = a == Stack.Last();
				MoveTo(a, ActivityState.Paused);
				var next = Stack.LastOrDefault(x => !x.IsFinishing);
				if (wasTop && next != null && !InBackground)
				{
					Stack.Remove(next);
					Stack.Add(next);
					MoveTo(next, ActivityState.Resumed);
				}
				Destroy(a, false);
			}
		}

		/// <summary>How far up its lifecycle an activity is: created (or stopped), started (or paused), resumed.</summary>
		static int Level(ActivityState state)
		{
			switch (state)
			{
				case ActivityState.Created:
				case ActivityState.Stopped:
					return 1;
				case ActivityState.Started:
				case ActivityState.Paused:
					return 2;
				case ActivityState.Resumed:
					return 3;
				default:
					return 0;
			}
		}

		/// <summary>Moves the activity up or down its lifecycle, one step at a time, in Android's order.</summary>
		internal static void MoveTo(Activity a, ActivityState target)
		{
			while (Level(a.State) > 0 && Level(a.State) < Level(target))
			{
				if (a.State == ActivityState.Created || a.State == ActivityState.Stopped)
					a.PerformStart(a.State == ActivityState.Stopped);
				else
					a.PerformResume();
			}
			while (Level(a.State) > Level(target))
			{
				if (a.State == ActivityState.Resumed)
					a.PerformPause();
				else
					a.PerformStop();
			}
		}

		/// <summary>
		/// A configuration change (the device turned): the shown activity is destroyed and made
		/// anew with the same intent; its retained fragments pass to the new one, the others are
		/// made again from their class and arguments; its views with an id get their state back.
		/// </summary>
		internal static void Recreate(Activity old)
		{
			bool resumed = old.State == ActivityState.Resumed;
			var saved = old.FragmentStores.Select(s => new KeyValuePair<bool, List<KeyValuePair<IFragmentPeer, FragmentRecord>>>(s.IsSupport, s.SaveForRecreation())).ToList();
			var views = new Dictionary<int, object>();
			View.SaveHierarchyState(old.Window.DecorView, views);
			int index = Stack.IndexOf(old);
			Destroy(old, true);
			var a = (Activity)Activator.CreateInstance(old.GetType());
			a.Intent = old.Intent;
			a.SavedViewState = views;
			Stack.Insert(index, a);
			a.RestoreFragments = () =>
			{
				foreach (var s in saved)
				{
					var store = s.Key ? ((Android.Support.V4.App.FragmentActivity)a).SupportFragmentManager.Store : a.FragmentManager.Store;
					store.Restore(s.Value);
				}
			};
			Create(a);
			MoveTo(a, resumed ? ActivityState.Resumed : ActivityState.Stopped);
		}

		/// <summary>The Back key: a dialog on top is cancelled, else the activity hears of it (by default it finishes).</summary>
		internal static void Back()
		{
			var a = Foreground;
			if (a == null)
				return;
			var dialog = ShownDialogs(a).LastOrDefault();
			if (dialog != null)
			{
				dialog.Cancel();
				return;
			}
			a.PerformKeyDown(Keycode.Back);
		}

		/// <summary>A volume key: the activity may take it; else the system changes the ringer volume, which the app does not hear of.</summary>
		internal static void Key(Keycode key)
		{
			var a = Foreground;
			if (a != null && !a.PerformKeyDown(key))
				Record("system: " + (key == Keycode.VolumeUp ? "volume up" : "volume down"));
		}

		/// <summary>A tap on a notification or one of its actions.</summary>
		internal static void Send(PendingIntent p)
		{
			if (p.Kind == "activity")
				StartActivity(p.Intent);
			else
				Context.SendSystemBroadcast(p.Intent);
		}

		#endregion

		#region services

		static ServiceRecord ServiceOf(Intent intent, bool create)
		{
			var type = intent.Component?.Type;
			if (type == null)
				return null;
			if (!Services.TryGetValue(type, out var r) && create)
			{
				r = new ServiceRecord { Service = (Service)Activator.CreateInstance(type) };
				Services[type] = r;
				r.Service.OnCreate();
			}
			return r;
		}

		static void StartService(Intent intent)
		{
			var r = ServiceOf(intent, true);
			r.Started = true;
			r.Service.OnStartCommand(intent, 0, ++_startId);
		}

		static void StopService(Intent intent)
		{
			var r = ServiceOf(intent, false);
			if (r == null)
				return;
			r.Started = false;
			DestroyIfUnused(r);
		}

		static void BindService(Intent intent, IServiceConnection conn)
		{
			var r = ServiceOf(intent, true);
			if (r.Binder == null)
				r.Binder = r.Service.OnBind(intent);
			r.Connections.Add(conn);
			conn.OnServiceConnected(intent.Component, r.Binder);
		}

		static void UnbindService(IServiceConnection conn)
		{
			var r = Services.Values.FirstOrDefault(s => s.Connections.Contains(conn));
			if (r == null)
				throw new ArgumentException("Service not registered: " + conn);
			r.Connections.Remove(conn);
			DestroyIfUnused(r);
		}

		/// <summary>A service neither started nor bound is destroyed.</summary>
		static void DestroyIfUnused(ServiceRecord r)
		{
			if (r.Started || r.Connections.Count > 0)
				return;
			Services.Remove(r.Service.GetType());
			r.Service.OnDestroy();
		}

		#endregion
	}
}

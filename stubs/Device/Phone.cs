// Stand-in for the phone the app runs on: its user's touches and keys, the world around it, and its screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Simulation;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Device
{
	/// <summary>
	/// Starts the app in a data folder and runs the user's commands, one a line, answering each
	/// with the screen once the app has nothing left to do for now.
	/// </summary>
	public sealed class Phone
	{
		/// <summary>How long the app may go quiet before the screen is read, and the longest wait for it.</summary>
		const int QuietMillis = 150;
		const int MaxWaitMillis = 10000;

		public const string Help =
			"commands: tap ID [N [CHILD]] | hold ID N | type ID TEXT | seek ID N | time ID H M | page ID N | menu ID|home | home | launch | close | back |\n" +
			"  key volumeup|volumedown | dialog positive|negative|neutral|N | notification ACTION|open | rotate | wait SECONDS |\n" +
			"  screen | bluetooth on|off | thermo TEMP | thermo rssi DBM | thermo off|on | thermo file CSV |\n" +
			"  location LAT LON ALTITUDE | quit";

		static bool _started;

		/// <summary>
		/// Starts the app (once per process, as one phone runs one app process): its data in the
		/// folder, the locale from LANG (a phone always has one; en-US when LANG names none).
		/// </summary>
		public static Phone Start(string dataFolder)
		{
			if (_started)
				throw new InvalidOperationException("The app runs already in this process.");
			_started = true;
			var app = typeof(SolbeNor.SplashActivity).Assembly;
			ActivityThread.Start(app, dataFolder, LocaleFromEnvironment());
			var phone = new Phone();
			phone.StartScreen = MainThread.Invoke(() => Events() + Device.Screen.Read().Text);
			return phone;
		}

		static CultureInfo LocaleFromEnvironment()
		{
			string lang = System.Environment.GetEnvironmentVariable("LC_ALL") ?? System.Environment.GetEnvironmentVariable("LANG");
			string name = lang?.Split('.', '@')[0].Replace('_', '-');
			try
			{
				if (!string.IsNullOrEmpty(name) && name != "C" && name != "POSIX")
				{
					var culture = CultureInfo.GetCultureInfo(name);
					if (culture.Name.Length >= 2)
						return culture;
				}
			}
			catch (CultureNotFoundException)
			{
			}
			return CultureInfo.GetCultureInfo("en-US");
		}

		/// <summary>The screen right after the start, before the app went on (the launcher activity).</summary>
		public string StartScreen { get; private set; }

		/// <summary>Waits until the app is idle: the main thread has nothing due and no background work runs.</summary>
		public void Settle()
		{
			MainThread.WaitIdle(QuietMillis, MaxWaitMillis);
		}

		/// <summary>The screen as it is now.</summary>
		public string Screen()
		{
			Settle();
			return MainThread.Invoke(() => Events() + Device.Screen.Read().Text);
		}

		static string Events()
		{
			lock (ActivityThread.Events)
			{
				string text = string.Concat(ActivityThread.Events.Select(e => e + "\n"));
				ActivityThread.Events.Clear();
				return text;
			}
		}

		/// <summary>Runs one command and returns what the user sees then (or a line starting with "?" if the command cannot be done).</summary>
		public string Execute(string line)
		{
			var words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return "";
			string error;
			try
			{
				error = Run(words[0].ToLowerInvariant(), words.Skip(1).ToArray(), line.Trim());
			}
			catch (AggregateException e)
			{
				error = "crash: " + e.InnerException;
			}
			return (error == null ? "" : "? " + error + "\n") + Screen();
		}

		string Run(string command, string[] args, string line)
		{
			switch (command)
			{
				case "screen":
					return null;
				case "wait":
					if (args.Length != 1 || !double.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
						return "wait SECONDS";
					Thread.Sleep(TimeSpan.FromSeconds(seconds));
					return null;
				case "bluetooth":
					if (args.Length != 1 || (args[0] != "on" && args[0] != "off"))
						return "bluetooth on|off";
					SimulatedDevices.SetBluetooth(args[0] == "on");
					return null;
				case "thermo":
					return Thermometer(args, line);
				case "location":
					if (args.Length != 3 || !TryNumbers(args, out double[] v))
						return "location LAT LON ALTITUDE";
					SimulatedDevices.SetLocation(v[0], v[1], v[2]);
					return null;
				case "help":
					return Help;
				default:
					return MainThread.Invoke(() => OnScreen(command, args, line));
			}
		}

		static bool TryNumbers(string[] args, out double[] values)
		{
			values = new double[args.Length];
			for (int i = 0; i < args.Length; i++)
				if (!double.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
					return false;
			return true;
		}

		string Thermometer(string[] args, string line)
		{
			if (args.Length == 1 && (args[0] == "on" || args[0] == "off"))
				SimulatedDevices.SetThermometerInRange(args[0] == "on");
			else if (args.Length == 2 && args[0] == "rssi" && int.TryParse(args[1], out int dbm))
				SimulatedDevices.SetThermometerRssi(dbm);
			else if (args.Length >= 2 && args[0] == "file")
			{
				string path = line.Substring(line.IndexOf("file", StringComparison.Ordinal) + 4).Trim();
				if (!File.Exists(path))
					return "no file " + path;
				SimulatedDevices.PlayThermometerFile(Path.GetFullPath(path));
			}
			else if (args.Length == 1 && TryNumbers(args, out double[] t))
				SimulatedDevices.SetThermometerTemperature(t[0]);
			else
				return "thermo TEMP | thermo rssi DBM | thermo off|on | thermo file CSV";
			return null;
		}

		/// <summary>The commands on what the screen shows; they run on the main thread.</summary>
		string OnScreen(string command, string[] args, string line)
		{
			var screen = Device.Screen.Read();
			switch (command)
			{
				case "home":
					ActivityThread.Home();
					return null;
				case "launch":
					ActivityThread.Launch();
					return null;
				case "close":
					ActivityThread.CloseTask();
					return null;
				case "back":
					ActivityThread.Back();
					return null;
				case "rotate":
					return Rotate();
				case "key":
					if (args.Length == 1 && args[0] == "volumeup")
						ActivityThread.Key(Keycode.VolumeUp);
					else if (args.Length == 1 && args[0] == "volumedown")
						ActivityThread.Key(Keycode.VolumeDown);
					else
						return "key volumeup|volumedown";
					return null;
				case "menu":
					return args.Length == 1 ? Menu(args[0]) : "menu ID|home";
				case "dialog":
					return args.Length == 1 ? DialogCommand(screen, args[0]) : "dialog positive|negative|neutral|N";
				case "notification":
					return args.Length >= 1 ? Notification(line.Substring(line.IndexOf(' ') + 1).Trim()) : "notification ACTION|open";
			}
			if (args.Length == 0)
				return "unknown command (" + Help + ")";
			if (screen.Dialog == null ? !screen.Views.TryGetValue(args[0], out View view) : !screen.DialogViews.TryGetValue(args[0], out view))
				return "no view " + args[0] + " on the screen" + (screen.Dialog != null ? " (a dialog is on top)" : "");
			switch (command)
			{
				case "tap":
					if (args.Length == 1)
						return Tap(view);
					if (args.Length >= 2 && int.TryParse(args[1], out int row))
						return args.Length == 2 ? TapRow(view, row) : TapInRow(view, row, args[2]);
					return "tap ID [N [CHILD]]";
				case "hold":
					if (!(view is ListView held) || args.Length != 2 || !int.TryParse(args[1], out int n))
						return "hold ID N (on a list)";
					if (n < 0 || n >= held.Children.Count)
						return "no row " + n;
					return held.PerformItemLongClick(held.Children[n], n, n) ? null : "row " + n + " takes no long press";
				case "type":
					if (!(view is EditText edit))
						return args[0] + " is no text field";
					edit.Text = line.Substring(line.IndexOf(args[0], line.IndexOf(' '), StringComparison.Ordinal) + args[0].Length).TrimStart();
					return null;
				case "seek":
					if (!(view is SeekBar seek) || args.Length != 2 || !int.TryParse(args[1], out int progress))
						return "seek ID N (on a seek bar)";
					seek.SeekByUser(progress);
					return null;
				case "time":
					if (!(view is TimePicker picker) || args.Length != 3 || !int.TryParse(args[1], out int h) || !int.TryParse(args[2], out int m))
						return "time ID H M (on a time picker)";
					picker.SetTimeByUser(h, m);
					return null;
				case "page":
					if (!(view is ViewPager pager) || args.Length != 2 || !int.TryParse(args[1], out int page))
						return "page ID N (on a pager)";
					pager.SwipeTo(page);
					return null;
				default:
					return "unknown command (" + Help + ")";
			}
		}

		/// <summary>
		/// A tap as Android delivers it: to the view's touch handlers, else to its click handlers,
		/// else up to the nearest parent that takes it (a list's row becomes an item click).
		/// </summary>
		static string Tap(View view)
		{
			for (var v = view; v != null; v = v.Parent)
			{
				if (v.HasTouchHandlers)
				{
					bool down = v.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down));
					bool up = v.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up));
					if (down || up)
						return null;
				}
				if (v.Clickable)
				{
					v.PerformClick();
					return null;
				}
				if (v.Parent is ListView list)
				{
					int position = list.Children.ToList().IndexOf(v);
					list.PerformItemClick(v, position, position);
					return null;
				}
			}
			return "nothing takes a tap there";
		}

		/// <summary>Row N of a list or recycler view (tapped on its first view that takes taps), or page N of a pager.</summary>
		static string TapRow(View view, int n)
		{
			switch (view)
			{
				case ListView list:
					if (n < 0 || n >= list.Children.Count)
						return "no row " + n;
					var row = list.Children[n];
					if (row.Clickable)
						row.PerformClick();
					else
						list.PerformItemClick(row, n, n);
					return null;
				case RecyclerView recycler:
					if (n < 0 || n >= recycler.Children.Count)
						return "no row " + n;
					var target = FirstTakingTaps(recycler.Children[n]);
					return target == null ? "row " + n + " takes no taps" : Tap(target);
				case ViewPager pager:
					pager.SwipeTo(n);
					return null;
				default:
					return "tap ID N needs a list, recycler or pager";
			}
		}

		/// <summary>The view named CHILD in row N of a list or recycler view.</summary>
		static string TapInRow(View view, int n, string child)
		{
			var rows = (view as ViewGroup)?.Children;
			if (!(view is ListView || view is RecyclerView) || n < 0 || n >= rows.Count)
				return "no row " + n + " in " + child;
			int id = Android.Content.Res.ResourceTable.GetId("id", child);
			var target = id == 0 ? null : rows[n].FindViewById(id);
			if (target == null || target.Visibility != ViewStates.Visible)
				return "no view " + child + " in row " + n;
			return Tap(target);
		}

		static View FirstTakingTaps(View v)
		{
			if (v.Visibility != ViewStates.Visible)
				return null;
			if (v.Clickable || v.HasTouchHandlers)
				return v;
			if (v is ViewGroup g)
				foreach (var child in g.Children)
				{
					var found = FirstTakingTaps(child);
					if (found != null)
						return found;
				}
			return null;
		}

		/// <summary>An item of the options menu, or "home" (also "drawer"): the toolbar's home button (up, or the drawer's toggle).</summary>
		static string Menu(string id)
		{
			var a = ActivityThread.Foreground;
			if (a == null)
				return "no app on the screen";
			IMenuItem item;
			if (id == "home" || id == "drawer")
				item = new Android.Views.MenuItem(Android.Resource.Id.Home);
			else
			{
				item = a.OptionsMenu?.Items.FirstOrDefault(i => i.Visible && Android.Content.Res.ResourceTable.NameOf(i.ItemId) == id);
				if (item == null)
					return "no menu item " + id;
			}
			a.PerformMenuItemSelected(item);
			return null;
		}

		static string DialogCommand(Screen screen, string which)
		{
			if (!(screen.Dialog is AlertDialog dialog))
				return "no dialog with buttons on the screen";
			switch (which)
			{
				case "positive":
					if (dialog.PositiveButtonText == null)
						return "the dialog has no positive button";
					dialog.ClickButton(AlertDialog.ButtonPositive);
					return null;
				case "negative":
					if (dialog.NegativeButtonText == null)
						return "the dialog has no negative button";
					dialog.ClickButton(AlertDialog.ButtonNegative);
					return null;
				case "neutral":
					return "the dialog has no neutral button";
				default:
					if (!int.TryParse(which, out int n) || dialog.List == null || n < 0 || n >= dialog.List.Children.Count)
						return "no row " + which + " in the dialog";
					dialog.ClickItem(n);
					return null;
			}
		}

		/// <summary>A tap on a notification ("open") or on one of its actions, by title.</summary>
		static string Notification(string action)
		{
			foreach (var n in ActivityThread.Services.Values.Select(s => s.Service.ForegroundNotification).Where(x => x != null).ToList())
			{
				if (action == "open")
				{
					if (n.ContentIntent == null)
						continue;
					ActivityThread.Send(n.ContentIntent);
					return null;
				}
				var a = n.Actions.FirstOrDefault(x => string.Equals(x.Key, action, StringComparison.OrdinalIgnoreCase));
				if (a.Value != null)
				{
					ActivityThread.Send(a.Value);
					return null;
				}
			}
			return "no notification with " + action;
		}

		/// <summary>The phone turns: the screen's width and height swap and the shown activity is made anew.</summary>
		static string Rotate()
		{
			var a = ActivityThread.Foreground;
			var metrics = Application.Context.Resources.DisplayMetrics;
			int w = metrics.WidthPixels;
			metrics.WidthPixels = metrics.HeightPixels;
			metrics.HeightPixels = w;
			if (a != null)
				ActivityThread.Recreate(a);
			return null;
		}
	}
}

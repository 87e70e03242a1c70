// Stand-in for the phone's screen: what the user sees of the app, written out as plain text.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device
{
	/// <summary>
	/// Writes the foreground activity: its title, each shown view as <c>id: kind "text"</c>
	/// (lists with their numbered rows, a pager with its pages and the shown page), a dialog on
	/// top, the options menu and the notifications. A view's name is its resource id name; a
	/// name shown twice gets #2, #3 ... so that commands can name each one.
	/// </summary>
	sealed class Screen
	{
		readonly StringBuilder _text = new StringBuilder();
		readonly Dictionary<string, int> _seen = new Dictionary<string, int>();

		Dictionary<string, View> _names;

		/// <summary>The views of the activity with a name, as the commands address them.</summary>
		public Dictionary<string, View> Views { get; } = new Dictionary<string, View>();

		/// <summary>The views of the dialog on top, which alone take taps while it is shown.</summary>
		public Dictionary<string, View> DialogViews { get; } = new Dictionary<string, View>();

		/// <summary>The dialog on top, if any: taps go to it only.</summary>
		public Dialog Dialog { get; private set; }

		public string Text { get { return _text.ToString(); } }

		/// <summary>Reads the screen; runs on the main thread.</summary>
		public static Screen Read()
		{
			var s = new Screen();
			s._names = s.Views;
			var a = ActivityThread.Foreground;
			if (a == null)
			{
				s.Line(0, ActivityThread.InBackground || ActivityThread.Stack.Count == 0 ? "== home screen ==" : "== (app starting) ==");
			}
			else
			{
				string title = (a as AppCompatActivity)?.SupportActionBar?.Title;
				if (string.IsNullOrEmpty(title))
					title = a.Title;
				s.Line(0, "== " + a.GetType().Name + (string.IsNullOrEmpty(title) ? "" : " \"" + title + "\"") + " ==");
				s.Dialog = ActivityThread.ShownDialogs(a).LastOrDefault();
				s.Walk(a.Window.DecorView, 0);
				s.Menu(a);
				if (s.Dialog != null)
				{
					s._names = s.DialogViews;
					s.WriteDialog(s.Dialog);
				}
			}
			s.Notifications();
			return s;
		}

		void Line(int depth, string line)
		{
			_text.Append(' ', depth * 2).Append(line).Append('\n');
		}

		/// <summary>The view's name; views not shown are counted too, so a name stays the same while others come and go.</summary>
		string Name(View v, bool shown)
		{
			if (v.Id == 0 || !ResourceTable.TryGetName(v.Id, out _, out string name))
				return null;
			_seen.TryGetValue(name, out int n);
			_seen[name] = ++n;
			if (n > 1)
				name += "#" + n;
			if (shown)
				_names[name] = v;
			return name;
		}

		static string Quote(string s)
		{
			return "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
		}

		/// <summary>The image a view shows: its drawable's file name, a colour, or "-".</summary>
		static string Image(Drawable d)
		{
			switch (d)
			{
				case BitmapDrawable b:
					return b.Bitmap?.Source ?? "bitmap";
				case AnimationDrawable an:
					return an.Name + (an.IsRunning ? " (running)" : "");
				case ColorDrawable c:
					return "color #" + c.Color.ToArgb().ToString("x8");
				case null:
					return "-";
				default:
					return d.GetType().Name;
			}
		}

		static bool Shown(View v)
		{
			return v != null && v.Visibility == ViewStates.Visible;
		}

		/// <summary>The kind and content of a view, or null for a plain container.</summary>
		static string Describe(View v)
		{
			switch (v)
			{
				case EditText e:
					return "edit " + Quote(e.Text) + (e.Text.Length == 0 && e.Hint != null ? " hint " + Quote(e.Hint) : "");
				case RadioButton r:
					return "radio " + Quote(r.Text) + (r.Checked ? " checked" : "");
				case Button b:
					return "button " + Quote(b.Text);
				case TextView t:
					return "text " + Quote(t.Text);
				case ImageButton ib:
					return "imagebutton " + Image(ib.Drawable);
				case ImageView i:
					return "image " + Image(i.Drawable);
				case SeekBar sb:
					return "seek " + sb.Progress + "/" + sb.Max;
				case ProgressBar pb:
					return "progress " + pb.Progress + "/" + pb.Max;
				case TimePicker tp:
					return "time " + tp.CurrentHour.IntValue().ToString("00") + ":" + tp.CurrentMinute.IntValue().ToString("00");
				case WebView w:
					string text = PlainText(w.Data);
					return "web " + (text.Length == 0 && w.Data != null && w.Data.Contains("<svg") ? "(svg)" : Quote(text));
				case ListView _:
					return "list";
				case RecyclerView _:
					return "recycler";
				case ViewPager p:
					return "pager page " + p.CurrentItem + " of " + (p.Adapter == null ? 0 : p.Adapter.Count);
				case DrawerLayout d:
					return "drawer " + (d.IsDrawerOpen(0) ? "open" : "closed");
				case RadioGroup _:
					return "radiogroup";
				case Toolbar _:
					return "toolbar";
				default:
					return null;
			}
		}

		/// <summary>The text of an HTML page, tags dropped and white space collapsed.</summary>
		static string PlainText(string html)
		{
			if (html == null)
				return "";
			string text = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"<[^>]*>", " ");
			return Regex.Replace(System.Net.WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
		}

		/// <summary>A custom view of the app is named after its class, with the texts, dots and pictures it draws itself.</summary>
		static string ClassNote(View v)
		{
			var t = v.GetType();
			if (t.Assembly == typeof(View).Assembly || v is TextView || v is ImageView)
				return "";
			string note = " (" + t.Name + ")";
			if (t.GetMethod("OnDraw", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType.Assembly != typeof(View).Assembly)
			{
				try
				{
					var texts = v.DrawnTexts();
					if (texts.Count > 0)
						note += " drawn " + string.Join(" ", texts.Select(x => x.StartsWith(Android.Graphics.Canvas.Dot) || x.StartsWith(Android.Graphics.Canvas.Image) ? x : Quote(x)));
				}
				catch (System.Exception e)
				{
					note += " (draws nothing: " + e.GetType().Name + ")";
				}
			}
			return note;
		}

		void Walk(View v, int depth, bool shown = true)
		{
			if (v == null)
				return;
			shown = shown && Shown(v);
			string name = Name(v, shown);
			if (!shown)
			{
				if (v is ViewGroup hidden && !(v is AdapterView || v is RecyclerView || v is ViewPager))
					foreach (var child in hidden.Children)
						Walk(child, depth, false);
				return;
			}
			string kind = Describe(v);
			if (name != null || (kind != null && !(v is ViewGroup)))
			{
				string line = kind ?? (v is ViewGroup ? "layout" : "view");
				Line(depth, (name ?? "-") + ": " + line + ClassNote(v));
			}
			switch (v)
			{
				case ListView list:
					Rows(list.Children, depth + 1);
					return;
				case RecyclerView recycler:
					Rows(recycler.Children, depth + 1);
					return;
				case ViewPager pager:
					Pages(pager, depth + 1);
					return;
				case DrawerLayout drawer:
					foreach (var child in drawer.Children)
						Walk(child, depth + 1, child != drawer.DrawerView || drawer.IsDrawerOpen(0));
					return;
				case ViewGroup group:
					foreach (var child in group.Children)
						Walk(child, name == null ? depth : depth + 1);
					return;
			}
		}

		void Rows(IReadOnlyList<View> rows, int depth)
		{
			for (int i = 0; i < rows.Count; i++)
			{
				var parts = new List<string>();
				Summary(rows[i], parts);
				Line(depth, i + ": " + string.Join(" ", parts));
			}
		}

		/// <summary>The texts (quoted), images [name] and checks of a row, in order.</summary>
		static void Summary(View v, List<string> parts)
		{
			if (!Shown(v))
				return;
			switch (v)
			{
				case RadioButton r:
					parts.Add(Quote(r.Text) + (r.Checked ? " (checked)" : ""));
					return;
				case TextView t:
					if (t.Text.Length > 0)
						parts.Add(Quote(t.Text));
					return;
				case ImageView i:
					if (i.Drawable != null)
						parts.Add("[" + Image(i.Drawable) + "]");
					return;
				case ViewGroup g:
					foreach (var child in g.Children)
						Summary(child, parts);
					return;
			}
		}

		void Pages(ViewPager pager, int depth)
		{
			int count = pager.Adapter == null ? 0 : pager.Adapter.Count;
			for (int i = 0; i < count; i++)
			{
				string title = pager.Adapter.GetPageTitleFormatted(i)?.ToString();
				if (title != null)
					Line(depth, (i == pager.CurrentItem ? "* " : "") + i + ": " + Quote(title));
			}
			var page = pager.CurrentPageView;
			if (page != null)
				Walk(page, depth);
		}

		void Menu(Activity a)
		{
			var items = new List<string>();
			var bar = (a as AppCompatActivity)?.SupportActionBar;
			if (bar != null && (bar.DisplayHomeAsUpEnabled || FindDrawer(a.Window.DecorView) != null))
				items.Add("home");
			if (a.OptionsMenu != null)
				foreach (var item in a.OptionsMenu.Items.Where(i => i.Visible))
					items.Add(ResourceTable.NameOf(item.ItemId) + (item.Title != null ? " " + Quote(item.Title) : "") + (item.IconRes != 0 ? " [" + ResourceTable.NameOf(item.IconRes) + "]" : ""));
			if (items.Count > 0)
				Line(0, "menu: " + string.Join(", ", items));
		}

		static DrawerLayout FindDrawer(View v)
		{
			if (v is DrawerLayout d)
				return d;
			if (v is ViewGroup g)
				foreach (var child in g.Children)
				{
					var found = FindDrawer(child);
					if (found != null)
						return found;
				}
			return null;
		}

		void WriteDialog(Dialog d)
		{
			Line(0, "-- dialog --");
			if (d is AlertDialog alert && alert.CustomTitle != null)
				Walk(alert.CustomTitle, 1);
			if (d.ContentView != null)
				Walk(d.ContentView, 1);
			if (d is AlertDialog list && list.List != null)
			{
				Line(1, "rows:");
				Rows(list.List.Children, 2);
			}
			if (d is AlertDialog buttons)
			{
				var b = new List<string>();
				if (buttons.NegativeButtonText != null)
					b.Add("negative " + Quote(buttons.NegativeButtonText));
				if (buttons.PositiveButtonText != null)
					b.Add("positive " + Quote(buttons.PositiveButtonText));
				if (b.Count > 0)
					Line(1, "buttons: " + string.Join(", ", b));
			}
		}

		void Notifications()
		{
			var shown = ActivityThread.Services.Values.Select(s => s.Service.ForegroundNotification).Where(n => n != null).ToList();
			foreach (var n in shown)
			{
				string text = n.BigText?.ToString() ?? n.ContentText?.ToString();
				string actions = n.Actions.Count == 0 ? "" : " actions: " + string.Join(", ", n.Actions.Select(x => Quote(x.Key)));
				Line(0, "notification: " + Quote(n.BigContentTitle ?? n.ContentTitle) + " " + Quote(text) + actions);
			}
		}
	}
}

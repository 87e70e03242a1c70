// Stand-in for android.view.LayoutInflater, MenuInflater and the menu interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
	/// <summary>
	/// Builds views from the layout files in Resources/layout: an Android widget element makes
	/// the stand-in's class of that name, a full class name the app's own view (through its
	/// (Context, IAttributeSet) constructor), and a &lt;fragment&gt; element the fragment's view.
	/// </summary>
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly string[] WidgetNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

		readonly Context _context;

		LayoutInflater(Context context)
		{
			_context = context;
		}

		public static LayoutInflater From(Context context)
		{
			return new LayoutInflater(context);
		}

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var doc = ResourceTable.TryGetName(resource, out string type, out _) && type == "layout" ? ResourceTable.XmlOf(resource) : null;
			if (doc == null)
				throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " (layout)");
			var view = CreateTree(doc.Root, root);
			// A root that is not attached to gives the view no layout parameters here, unlike
			// Android, which sets them from root.generateLayoutParams.
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		View CreateTree(XElement element, ViewGroup parent)
		{
			var attrs = new XmlAttributes(element);
			if (attrs.ElementName == "fragment")
				return InflateFragment(attrs, parent);
			var view = CreateView(attrs);
			if (view is ViewGroup group)
				foreach (var child in element.Elements())
					group.AddView(CreateTree(child, group));
			return view;
		}

		View CreateView(XmlAttributes attrs)
		{
			string name = attrs.ElementName;
			var type = FindType(name);
			if (type == null || !typeof(View).IsAssignableFrom(type))
				throw new Java.Lang.RuntimeException("Binary XML file: Error inflating class " + name);
			try
			{
				var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
				if (withAttrs != null)
					return (View)withAttrs.Invoke(new object[] { _context, attrs });
				// This falls back to a (Context) constructor and applies the attributes
				// afterwards, unlike Android, which uses only the (Context, AttributeSet)
				// constructor and fails without it.
				var view = (View)type.GetConstructor(new[] { typeof(Context) }).Invoke(new object[] { _context });
				view.ApplyAttributes(attrs);
				return view;
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		/// <summary>
		/// "TextView" is a stand-in widget; "android.support.v4.view.ViewPager" the stand-in's
		/// Android.Support.V4.View.ViewPager (Xamarin's naming); anything else a class of the app.
		/// </summary>
		internal static Type FindType(string name)
		{
			var standIn = typeof(View).Assembly;
			if (!name.Contains("."))
				return WidgetNamespaces.Select(ns => standIn.GetType(ns + name)).FirstOrDefault(t => t != null);
			if (name.StartsWith("android."))
				return standIn.GetType(string.Join(".", name.Split('.').Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1))));
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = assembly.GetType(name);
				if (t != null)
					return t;
			}
			return null;
		}

		View InflateFragment(XmlAttributes attrs, ViewGroup parent)
		{
			var activity = _context as Activity;
			var type = FindType(attrs["class"] ?? attrs["name"]);
			if (activity == null || type == null)
				throw new Java.Lang.RuntimeException("Binary XML file: Error inflating class fragment");
			var store = typeof(Android.Support.V4.App.Fragment).IsAssignableFrom(type)
				? ((Android.Support.V4.App.FragmentActivity)activity).SupportFragmentManager.Store
				: activity.FragmentManager.Store;
			return store.Inflate(type, attrs, parent);
		}
	}

	/// <summary>Fills menus from the menu files in Resources/menu.</summary>
	public class MenuInflater : Java.Lang.Object
	{
		readonly Context _context;

		public MenuInflater(Context context)
		{
			_context = context;
		}

		public void Inflate(int menuRes, IMenu menu)
		{
			var doc = ResourceTable.XmlOf(menuRes);
			if (doc == null)
				throw new Resources.NotFoundException("Resource ID #0x" + menuRes.ToString("x") + " (menu)");
			var m = (Menu)menu;
			// Only item elements directly under the root are read, so items inside group elements
			// are skipped, unlike Android's MenuInflater, which reads them too.
			foreach (var e in doc.Root.Elements().Where(e => e.Name.LocalName == "item"))
			{
				var a = new XmlAttributes(e);
				m.Items.Add(new MenuItem(a.Reference("id"))
				{
					Title = a.Text("title"),
					IconRes = a.Reference("icon"),
					Visible = a.Bool("visible", true),
				});
			}
		}
	}

	public interface IMenu : Android.Runtime.IJavaObject
	{
		IMenuItem FindItem(int id);
	}

	public interface IMenuItem : Android.Runtime.IJavaObject
	{
		int ItemId { get; }
		IMenuItem SetVisible(bool visible);
		IMenuItem SetTitle(string title);
		IMenuItem SetIcon(int iconRes);
	}

	/// <summary>An activity's options menu: its items in order.</summary>
	internal sealed class Menu : Java.Lang.Object, IMenu
	{
		public Menu(Context context)
		{
		}

		public List<MenuItem> Items { get; } = new List<MenuItem>();

		public IMenuItem FindItem(int id)
		{
			return Items.Find(i => i.ItemId == id);
		}
	}

	internal sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		public MenuItem(int id)
		{
			ItemId = id;
		}

		public int ItemId { get; }

		public string Title { get; set; }

		public int IconRes { get; set; }

		public bool Visible { get; set; }

		public IMenuItem SetVisible(bool visible)
		{
			Visible = visible;
			return this;
		}

		public IMenuItem SetTitle(string title)
		{
			Title = title;
			return this;
		}

		public IMenuItem SetIcon(int iconRes)
		{
			IconRes = iconRes;
			return this;
		}
	}
}

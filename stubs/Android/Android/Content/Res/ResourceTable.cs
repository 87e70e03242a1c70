// Stand-in for the app's compiled resource table (resources.arsc): the names, ids, values and files of its resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
	/// <summary>
	/// Reads the app's Resources folder beside the program. An id is the number the app's
	/// generated Resource class gives the name (found by reflection on the app assembly); a
	/// resource the class does not list (e.g. a drawable looked up by name) gets the next free
	/// number of its type. Names match without regard to case, as the build lowercases them.
	/// </summary>
	internal static class ResourceTable
	{
		/// <summary>Resource type (as in "@drawable/x") → nested class of the generated Resource class.</summary>
		static readonly Dictionary<string, string> ClassOfType = new Dictionary<string, string>
		{
			{ "anim", "Animation" }, { "color", "Color" }, { "drawable", "Drawable" }, { "id", "Id" },
			{ "layout", "Layout" }, { "menu", "Menu" }, { "raw", "Raw" }, { "string", "String" }, { "style", "Style" },
		};

		/// <summary>The framework's own resources the app names ("android:type/name").</summary>
		static readonly Dictionary<string, int> Framework = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
		{
			{ "android:id/home", Android.Resource.Id.Home },
			{ "android:color/transparent", Android.Resource.Color.Transparent },
			{ "android:id/list", ListId },
			{ "android:id/timePicker", TimePickerId },
			{ "android:id/titleDivider", TitleDividerId },
		};

		internal const int ListId = 16908298;
		internal const int TimePickerId = 16909000;
		internal const int TitleDividerId = 16909001;

		static readonly Dictionary<string, Dictionary<string, int>> _ids = new Dictionary<string, Dictionary<string, int>>();
		static readonly Dictionary<int, KeyValuePair<string, string>> _names = new Dictionary<int, KeyValuePair<string, string>>();
		static readonly Dictionary<string, string> _colors = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, string> _strings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, XDocument> _xml = new Dictionary<string, XDocument>();

		public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static bool IsLoaded { get; private set; }

		/// <summary>Builds the table from the app's Resource class and the Resources folder.</summary>
		public static void Load(Assembly app)
		{
			lock (_ids)
			{
				if (IsLoaded)
					return;
				var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
				var typeBytes = new Dictionary<string, int>();
				foreach (var pair in ClassOfType)
				{
					var table = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
					_ids[pair.Key] = table;
					var nested = resource?.GetNestedType(pair.Value);
					if (nested == null)
						continue;
					foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
					{
						int id = (int)f.GetRawConstantValue();
						table[f.Name] = id;
						_names[id] = new KeyValuePair<string, string>(pair.Key, f.Name);
						typeBytes[pair.Key] = id >> 16;
					}
				}

				var found = new Dictionary<string, SortedSet<string>>();
				foreach (var type in ClassOfType.Keys)
					found[type] = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (var folder in new[] { "anim", "drawable", "layout", "menu", "raw" })
				{
					string dir = Path.Combine(Root, folder);
					if (Directory.Exists(dir))
						foreach (var file in Directory.GetFiles(dir))
							found[folder].Add(Path.GetFileNameWithoutExtension(file));
				}
				foreach (var folder in new[] { "layout", "menu" })
				{
					string dir = Path.Combine(Root, folder);
					if (!Directory.Exists(dir))
						continue;
					foreach (var file in Directory.GetFiles(dir, "*.xml"))
						foreach (var a in XDocument.Load(file).Descendants().Attributes())
							if (a.Value.StartsWith("@+id/"))
								found["id"].Add(a.Value.Substring(5));
				}
				ReadValues("colors.xml", "color", _colors, found);
				ReadValues("strings.xml", "string", _strings, found);
				ReadValues("styles.xml", "style", null, found);

				int nextTypeByte = typeBytes.Count == 0 ? 0x7f01 : typeBytes.Values.Max() + 1;
				foreach (var pair in found)
				{
					var table = _ids[pair.Key];
					if (!typeBytes.TryGetValue(pair.Key, out int typeByte))
						typeByte = nextTypeByte++;
					int next = table.Count == 0 ? typeByte << 16 : table.Values.Max() + 1;
					foreach (var name in pair.Value)
					{
						if (table.ContainsKey(name))
							continue;
						table[name] = next;
						_names[next] = new KeyValuePair<string, string>(pair.Key, name);
						next++;
					}
				}
				IsLoaded = true;
			}
		}

		static void ReadValues(string file, string type, Dictionary<string, string> values, Dictionary<string, SortedSet<string>> found)
		{
			string path = Path.Combine(Root, "values", file);
			if (!File.Exists(path))
				return;
			foreach (var e in XDocument.Load(path).Root.Elements(type))
			{
				string name = (string)e.Attribute("name");
				found[type].Add(name);
				if (values != null)
					values[name] = e.Value.Trim();
			}
		}

		/// <summary>The id of the resource, 0 if there is none.</summary>
		public static int GetId(string type, string name)
		{
			if (name == null)
				return 0;
			if (name.StartsWith("android:"))
				return Framework.TryGetValue(name, out int f) ? f : 0;
			if (type == null)
				return 0;
			return _ids.TryGetValue(type, out var table) && table.TryGetValue(name, out int id) ? id : 0;
		}

		/// <summary>The id a reference such as "@drawable/x", "@+id/x" or "@android:id/x" names, 0 for none.</summary>
		public static int Resolve(string reference)
		{
			if (reference == null || !reference.StartsWith("@"))
				return 0;
			string r = reference.TrimStart('@', '+');
			if (r.StartsWith("android:"))
				return GetId(null, r);
			int slash = r.IndexOf('/');
			return slash < 0 ? 0 : GetId(r.Substring(0, slash), r.Substring(slash + 1));
		}

		public static bool TryGetName(int id, out string type, out string name)
		{
			foreach (var f in Framework)
			{
				if (f.Value == id)
				{
					int slash = f.Key.IndexOf('/');
					type = f.Key.Substring(8, slash - 8);
					name = f.Key.Substring(slash + 1);
					return true;
				}
			}
			if (_names.TryGetValue(id, out var pair))
			{
				type = pair.Key;
				name = pair.Value;
				return true;
			}
			type = null;
			name = null;
			return false;
		}

		/// <summary>The name of the id, or its number if it has none.</summary>
		public static string NameOf(int id)
		{
			return TryGetName(id, out _, out string name) ? name : "0x" + id.ToString("x");
		}

		/// <summary>The file of the resource in its folder, or null.</summary>
		public static string FileOf(int id)
		{
			if (!_names.TryGetValue(id, out var pair))
				return null;
			string dir = Path.Combine(Root, pair.Key);
			if (!Directory.Exists(dir))
				return null;
			return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), pair.Value, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The parsed XML file of the resource (layout, menu, anim, drawable), or null.</summary>
		public static XDocument XmlOf(int id)
		{
			lock (_xml)
			{
				string file = FileOf(id);
				if (file == null || !file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
					return null;
				if (!_xml.TryGetValue(file, out var doc))
					_xml[file] = doc = XDocument.Load(file);
				return doc;
			}
		}

		/// <summary>The colour value ("#AARRGGBB" etc.) of a colour resource, following references.</summary>
		public static string ColorValue(int id)
		{
			if (!TryGetName(id, out string type, out string name) || type != "color" || !_colors.TryGetValue(name, out string v))
				return null;
			return v.StartsWith("@") ? ColorValue(Resolve(v)) : v;
		}

		public static string StringValue(int id)
		{
			if (!TryGetName(id, out string type, out string name) || type != "string" || !_strings.TryGetValue(name, out string v))
				return null;
			return v.StartsWith("@") ? StringValue(Resolve(v)) : v;
		}
	}
}

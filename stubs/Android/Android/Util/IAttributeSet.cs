// Stand-in for android.util.AttributeSet: the XML attributes a view is inflated with.
using System.Collections.Generic;
using System.Xml.Linq;

namespace Android.Util
{
	public interface IAttributeSet : Android.Runtime.IJavaObject
	{
	}

	/// <summary>The attributes of one element of a layout file, by local name ("android:text" → "text").</summary>
	internal sealed class XmlAttributes : Java.Lang.Object, IAttributeSet
	{
		readonly Dictionary<string, string> _values = new Dictionary<string, string>();

		public XmlAttributes(XElement element)
		{
			ElementName = element.Name.LocalName;
			foreach (var a in element.Attributes())
				if (!a.IsNamespaceDeclaration)
					_values[a.Name.LocalName] = a.Value;
		}

		public string ElementName { get; }

		/// <summary>The value, or null if the element does not set it.</summary>
		public string this[string name]
		{
			get { return _values.TryGetValue(name, out string v) ? v : null; }
		}

		/// <summary>The value, with a "@string/x" reference replaced by the string.</summary>
		public string Text(string name)
		{
			string v = this[name];
			if (v != null && v.StartsWith("@string/"))
				return Android.Content.Res.ResourceTable.StringValue(Android.Content.Res.ResourceTable.Resolve(v));
			return v;
		}

		/// <summary>The id a reference attribute names ("@+id/x", "@drawable/x"), 0 if unset.</summary>
		public int Reference(string name)
		{
			return Android.Content.Res.ResourceTable.Resolve(this[name]);
		}

		public int Int(string name, int defaultValue)
		{
			return int.TryParse(this[name], out int v) ? v : defaultValue;
		}

		public bool Bool(string name, bool defaultValue)
		{
			return bool.TryParse(this[name], out bool v) ? v : defaultValue;
		}
	}
}

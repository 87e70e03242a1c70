// Stand-in for android.os.Bundle: a map of typed values passed between components.
using System.Collections.Generic;

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _values;

		public Bundle()
		{
			_values = new Dictionary<string, object>();
		}

		public Bundle(Bundle b)
		{
			_values = new Dictionary<string, object>(b._values);
		}

		internal void Put(string key, object value)
		{
			_values[key] = value;
		}

		/// <summary>The value under key if it has type T, else the default (as Android does on a type mismatch).</summary>
		internal T Get<T>(string key, T defaultValue)
		{
			return _values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
		}

		public void PutInt(string key, int value) { Put(key, value); }
		public int GetInt(string key) { return Get(key, 0); }
		public int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }

		public void PutLong(string key, long value) { Put(key, value); }
		public long GetLong(string key) { return Get(key, 0L); }
		public long GetLong(string key, long defaultValue) { return Get(key, defaultValue); }

		public void PutString(string key, string value) { Put(key, value); }
		public string GetString(string key) { return Get<string>(key, null); }

		public void PutStringArray(string key, string[] value) { Put(key, value); }
		public string[] GetStringArray(string key) { return Get<string[]>(key, null); }

		public void PutParcelable(string key, IParcelable value) { Put(key, value); }
		public IParcelable GetParcelable(string key) { return Get<IParcelable>(key, null); }
	}
}

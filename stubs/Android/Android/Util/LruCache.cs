// Stand-in for android.util.LruCache: a size-bounded cache that evicts the least recently used entries.
using System.Collections.Generic;

namespace Android.Util
{
	/// <summary>
	/// Keeps entries in use order: Get moves an entry last, and Put evicts from the front until the
	/// summed SizeOf fits maxSize.
	/// </summary>
	public class LruCache : Java.Lang.Object
	{
		readonly int _maxSize;
		int _size;
		readonly LinkedList<KeyValuePair<Java.Lang.Object, Java.Lang.Object>> _order = new LinkedList<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>();
		readonly Dictionary<Java.Lang.Object, LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>> _map = new Dictionary<Java.Lang.Object, LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>>();

		public LruCache(int maxSize)
		{
			_maxSize = maxSize;
		}

		public Java.Lang.Object Get(Java.Lang.Object key)
		{
			lock (_map)
			{
				// A miss returns null, unlike Android, which first tries create(key).
				if (!_map.TryGetValue(key, out var node))
					return null;
				_order.Remove(node);
				_order.AddLast(node);
				return node.Value.Value;
			}
		}

		/// <summary>Stores the value, returns the one it replaced, and trims the cache to its size.</summary>
		public Java.Lang.Object Put(Java.Lang.Object key, Java.Lang.Object value)
		{
			Java.Lang.Object previous = null;
			lock (_map)
			{
				if (_map.TryGetValue(key, out var old))
				{
					previous = old.Value.Value;
					_size -= SizeOf(key, previous);
					_order.Remove(old);
				}
				_map[key] = _order.AddLast(new KeyValuePair<Java.Lang.Object, Java.Lang.Object>(key, value));
				_size += SizeOf(key, value);
			}
			if (previous != null)
				EntryRemoved(false, key, previous, value);
			TrimToSize(_maxSize);
			return previous;
		}

		void TrimToSize(int maxSize)
		{
			while (true)
			{
				KeyValuePair<Java.Lang.Object, Java.Lang.Object> eldest;
				lock (_map)
				{
					if (_size <= maxSize || _order.First == null)
						return;
					eldest = _order.First.Value;
					_order.RemoveFirst();
					_map.Remove(eldest.Key);
					_size -= SizeOf(eldest.Key, eldest.Value);
				}
				EntryRemoved(true, eldest.Key, eldest.Value, null);
			}
		}

		protected virtual int SizeOf(Java.Lang.Object key, Java.Lang.Object value)
		{
			return 1;
		}

		protected virtual void EntryRemoved(bool evicted, Java.Lang.Object key, Java.Lang.Object oldValue, Java.Lang.Object newValue)
		{
		}
	}
}

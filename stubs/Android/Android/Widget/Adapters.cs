// Stand-in for android.widget list adapters and list views: BaseAdapter, ArrayAdapter<T>, AdapterView, ListView.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public interface IListAdapter : Android.Runtime.IJavaObject
	{
		int Count { get; }
		int ViewTypeCount { get; }
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		public abstract int Count { get; }

		public virtual int ViewTypeCount { get { return 1; } }

		public virtual int GetItemViewType(int position)
		{
			return 0;
		}

		public abstract View GetView(int position, View convertView, ViewGroup parent);

		/// <summary>Raised by NotifyDataSetChanged, for the list showing the adapter.</summary>
		internal event EventHandler DataSetChanged;

		/// <summary>Tells the lists showing this adapter to redraw their rows.</summary>
		public void NotifyDataSetChanged()
		{
			DataSetChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>An adapter over its own copy of the items it was given, showing each item's text.</summary>
	public class ArrayAdapter<T> : BaseAdapter
	{
		readonly Context _context;
		readonly int _resource;
		readonly int _textViewResourceId;
		readonly List<T> _objects;

		public ArrayAdapter(Context context, int resource, IList<T> objects) : this(context, resource, 0, objects)
		{
		}

		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
		{
			_context = context;
			_resource = resource;
			_textViewResourceId = textViewResourceId;
			_objects = new List<T>(objects);
		}

		public override int Count { get { return _objects.Count; } }

		public T GetItem(int position)
		{
			return _objects[position];
		}

		/// <summary>A row of the resource layout whose text view (the row itself if no id was given) shows the item.</summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false);
			var text = _textViewResourceId == 0 ? (TextView)view : view.FindViewById<TextView>(_textViewResourceId);
			text.Text = GetItem(position)?.ToString();
			return view;
		}

		public void Add(T @object)
		{
			_objects.Add(@object);
			NotifyDataSetChanged();
		}

		public void Clear()
		{
			_objects.Clear();
			NotifyDataSetChanged();
		}
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context)
		{
		}

		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		/// <summary>Delivers a click on the row at position to the ItemClick handlers.</summary>
		public bool PerformItemClick(View view, int position, long id)
		{
			var handlers = ItemClick;
			handlers?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
			return handlers != null;
		}

		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

		/// <summary>Delivers a long press on the row at position to the ItemLongClick handlers.</summary>
		public bool PerformItemLongClick(View view, int position, long id)
		{
			var handlers = ItemLongClick;
			handlers?.Invoke(this, new ItemLongClickEventArgs(this, view, position, id));
			return handlers != null;
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		/// <summary>A long press carries what a click does.</summary>
		public class ItemLongClickEventArgs : ItemClickEventArgs
		{
			public ItemLongClickEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id)
			{
			}
		}
	}

	/// <summary>
	/// A list whose rows (its children) the adapter makes with GetView when the list is laid out
	/// after it got the adapter or the adapter changed; the rows it had are passed back as
	/// convertView, by view type.
	/// </summary>
	public class ListView : AdapterView
	{
		IListAdapter _adapter;
		bool _dirty;
		readonly List<int> _rowTypes = new List<int>();

		public ListView(Context context) : base(context)
		{
		}

		public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public IListAdapter Adapter
		{
			get { return _adapter; }
			set
			{
				if (_adapter is BaseAdapter old)
					old.DataSetChanged -= HandleDataSetChanged;
				_adapter = value;
				if (value is BaseAdapter now)
					now.DataSetChanged += HandleDataSetChanged;
				RemoveAllViews();
				_rowTypes.Clear();
				_dirty = true;
			}
		}

		public bool ItemsCanFocus { get; set; }

		public int DividerHeight { get; set; }

		void HandleDataSetChanged(object sender, EventArgs e)
		{
			_dirty = true;
		}

		internal override void OnLayoutPass()
		{
			if (_dirty)
				Populate();
		}

		void Populate()
		{
			_dirty = false;
			var scrap = new List<KeyValuePair<int, View>>();
			var old = DetachAllViews();
			for (int i = 0; i < old.Length && i < _rowTypes.Count; i++)
				scrap.Add(new KeyValuePair<int, View>(_rowTypes[i], old[i]));
			_rowTypes.Clear();
			int count = _adapter == null ? 0 : _adapter.Count;
			for (int position = 0; position < count; position++)
			{
				int type = _adapter.GetItemViewType(position);
				int k = position < scrap.Count && scrap[position].Key == type && scrap[position].Value != null ? position : scrap.FindIndex(p => p.Key == type && p.Value != null);
				View convert = null;
				if (k >= 0)
				{
					convert = scrap[k].Value;
					scrap[k] = new KeyValuePair<int, View>(type, null);
				}
				var row = _adapter.GetView(position, convert, this);
				row.Parent?.RemoveView(row);
				AddView(row);
				_rowTypes.Add(type);
			}
			foreach (var p in scrap)
				p.Value?.DispatchDetachedFromWindow();
		}
	}
}

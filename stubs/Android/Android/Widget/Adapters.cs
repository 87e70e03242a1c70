// Stand-in for android.widget list adapters and list views: BaseAdapter, ArrayAdapter<T>, AdapterView, ListView.
using System;
using System.Collections.Generic;
using Android.Content;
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

		public event EventHandler<ItemClickEventArgs> ItemClick;

		/// <summary>Delivers a click on the row at position to the ItemClick handlers.</summary>
		public bool PerformItemClick(View view, int position, long id)
		{
			var handlers = ItemClick;
			handlers?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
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
	}

	public class ListView : AdapterView
	{
		public ListView(Context context) : base(context)
		{
		}

		public IListAdapter Adapter { get; set; }

		public bool ItemsCanFocus { get; set; }

		public int DividerHeight { get; set; }
	}
}

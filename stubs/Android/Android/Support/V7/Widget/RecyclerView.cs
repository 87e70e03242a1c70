// Stand-in for the support library's RecyclerView, its adapter, view holder and layout manager, and Toolbar.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
	public class RecyclerView : ViewGroup
	{
		public RecyclerView(Context context) : base(context)
		{
		}

		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		Adapter _adapter;
		LayoutManager _layout;
		bool _dirty;
		readonly List<ViewHolder> _holders = new List<ViewHolder>();

		/// <summary>The holders of the shown items, by position.</summary>
		internal IReadOnlyList<ViewHolder> Holders { get { return _holders; } }

		/// <summary>The position scrolled to last.</summary>
		public int ScrollPosition { get; private set; }

		/// <summary>How far the content is scrolled, in pixels.</summary>
		public int ScrollOffsetX { get; private set; }
		public int ScrollOffsetY { get; private set; }

		/// <summary>A new adapter: the old items go, the new ones are made when the list is laid out.</summary>
		public void SetAdapter(Adapter adapter)
		{
			if (_adapter != null)
				_adapter.DataSetChanged -= HandleDataSetChanged;
			_adapter = adapter;
			if (adapter != null)
				adapter.DataSetChanged += HandleDataSetChanged;
			RemoveAllViews();
			_holders.Clear();
			_dirty = true;
		}

		void HandleDataSetChanged(object sender, System.EventArgs e)
		{
			_dirty = true;
		}

		internal override void OnLayoutPass()
		{
			if (_dirty)
				Populate();
		}

		/// <summary>Binds every item: a holder of its view type from those shown before, else a new one from the adapter.</summary>
		void Populate()
		{
			_dirty = false;
			var pool = new List<ViewHolder>(_holders);
			_holders.Clear();
			DetachAllViews();
			int count = _adapter == null ? 0 : _adapter.ItemCount;
			for (int position = 0; position < count; position++)
			{
				int type = _adapter.GetItemViewType(position);
				var holder = pool.Find(h => h.ItemViewType == type);
				if (holder != null)
					pool.Remove(holder);
				else
				{
					holder = _adapter.OnCreateViewHolder(this, type);
					holder.ItemViewType = type;
				}
				holder.Position = position;
				_adapter.OnBindViewHolder(holder, position);
				AddView(holder.ItemView);
				_holders.Add(holder);
			}
			foreach (var h in pool)
			{
				h.Position = -1;
				h.ItemView.DispatchDetachedFromWindow();
			}
		}

		public Adapter GetAdapter()
		{
			return _adapter;
		}

		public void SetLayoutManager(LayoutManager layout)
		{
			_layout = layout;
		}

		public LayoutManager GetLayoutManager()
		{
			return _layout;
		}

		public void SmoothScrollToPosition(int position)
		{
			ScrollPosition = position;
		}

		public void SmoothScrollBy(int dx, int dy)
		{
			ScrollOffsetX += dx;
			ScrollOffsetY += dy;
		}

		public abstract class Adapter : Java.Lang.Object
		{
			public abstract int ItemCount { get; }

			public virtual int GetItemViewType(int position)
			{
				return 0;
			}

			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

			public abstract void OnBindViewHolder(ViewHolder holder, int position);

			/// <summary>Raised by NotifyDataSetChanged, for the list showing the adapter.</summary>
			internal event System.EventHandler DataSetChanged;

			/// <summary>Tells the list to rebind its items.</summary>
			public void NotifyDataSetChanged()
			{
				DataSetChanged?.Invoke(this, System.EventArgs.Empty);
			}
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView)
			{
				ItemView = itemView;
			}

			public View ItemView { get; }

			/// <summary>The adapter position the holder is bound to; -1 while unbound.</summary>
			public int Position { get; internal set; } = -1;

			internal int ItemViewType { get; set; }
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
		}

		public abstract class OnScrollListener : Java.Lang.Object
		{
			public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
			{
			}

			public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
			{
			}
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public LinearLayoutManager(Context context)
		{
		}

		/// <summary>0 horizontal, 1 vertical.</summary>
		public int Orientation { get; set; } = 1;
	}

	public class Toolbar : ViewGroup
	{
		public Toolbar(Context context) : base(context)
		{
		}

		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}
}

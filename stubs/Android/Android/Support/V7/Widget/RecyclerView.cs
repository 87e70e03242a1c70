// Stand-in for the support library's RecyclerView, its adapter, view holder and layout manager, and Toolbar.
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

		/// <summary>The position scrolled to last.</summary>
		public int ScrollPosition { get; private set; }

		/// <summary>How far the content is scrolled, in pixels.</summary>
		public int ScrollOffsetX { get; private set; }
		public int ScrollOffsetY { get; private set; }

		public void SetAdapter(Adapter adapter)
		{
			_adapter = adapter;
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
	}
}

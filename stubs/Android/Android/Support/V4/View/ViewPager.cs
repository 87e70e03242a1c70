// Stand-in for the support library's ViewPager, PagerAdapter and PagerTabStrip (Android.Support.V4.View).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Java.Lang;

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }

		/// <summary>Raised by NotifyDataSetChanged, for the pager showing the adapter.</summary>
		internal event EventHandler DataSetChanged;

		public void NotifyDataSetChanged()
		{
			DataSetChanged?.Invoke(this, EventArgs.Empty);
		}

		public virtual ICharSequence GetPageTitleFormatted(int position)
		{
			return null;
		}

		/// <summary>Makes the page at position in the pager (only fragment pages are made by the app's adapters).</summary>
		internal virtual object InstantiatePage(ViewPager pager, int position)
		{
			return null;
		}

		internal virtual void DestroyPage(ViewPager pager, int position, object page)
		{
		}

		internal virtual Android.Views.View ViewOfPage(object page)
		{
			return null;
		}
	}

	public class ViewPager : ViewGroup
	{
		public const int ScrollStateIdle = 0;
		public const int ScrollStateDragging = 1;

		/// <summary>Pages are kept this far either side of the shown one, as Android's default.</summary>
		const int OffscreenPageLimit = 1;

		int _currentItem;
		PagerAdapter _adapter;
		bool _dirty;
		bool _laidOut;
		readonly SortedDictionary<int, object> _pages = new SortedDictionary<int, object>();

		public ViewPager(Context context) : base(context)
		{
		}

		public ViewPager(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>A new adapter: the old pages go; the new ones are made when the pager is laid out, from the first page.</summary>
		public PagerAdapter Adapter
		{
			get { return _adapter; }
			set
			{
				if (_adapter != null)
				{
					_adapter.DataSetChanged -= HandleDataSetChanged;
					foreach (var page in new List<KeyValuePair<int, object>>(_pages))
						_adapter.DestroyPage(this, page.Key, page.Value);
				}
				_pages.Clear();
				_adapter = value;
				_currentItem = 0;
				if (value != null)
					value.DataSetChanged += HandleDataSetChanged;
				_dirty = true;
			}
		}

		/// <summary>The view of the page shown, if it is made.</summary>
		internal Android.Views.View CurrentPageView
		{
			get { return _adapter != null && _pages.TryGetValue(_currentItem, out var page) ? _adapter.ViewOfPage(page) : null; }
		}

		void HandleDataSetChanged(object sender, EventArgs e)
		{
			_dirty = true;
		}

		internal override void OnLayoutPass()
		{
			_laidOut = true;
			if (_dirty)
				Populate();
		}

		/// <summary>Makes the pages around the shown one and lets the others go.</summary>
		void Populate()
		{
			_dirty = false;
			int count = _adapter == null ? 0 : _adapter.Count;
			if (count > 0)
				_currentItem = System.Math.Max(0, System.Math.Min(_currentItem, count - 1));
			int first = _currentItem - OffscreenPageLimit, last = _currentItem + OffscreenPageLimit;
			foreach (var page in new List<KeyValuePair<int, object>>(_pages))
			{
				if (page.Key < first || page.Key > last || page.Key >= count)
				{
					_pages.Remove(page.Key);
					_adapter.DestroyPage(this, page.Key, page.Value);
				}
			}
			for (int position = System.Math.Max(0, first); position <= last && position < count; position++)
				if (!_pages.ContainsKey(position))
					_pages[position] = _adapter.InstantiatePage(this, position);
		}

		internal override object SaveState()
		{
			return _currentItem;
		}

		/// <summary>The page shown before the recreation is shown again.</summary>
		internal override void RestoreState(object state)
		{
			SetCurrentItem((int)state, false);
		}

		/// <summary>The user swipes to the page.</summary>
		internal void SwipeTo(int item)
		{
			PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(ScrollStateDragging));
			int before = _currentItem;
			SetCurrentItem(item, true);
			if (_currentItem == before)
				PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(ScrollStateIdle));
		}

		public event EventHandler<PageSelectedEventArgs> PageSelected;
		public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;
		public event EventHandler<PageScrolledEventArgs> PageScrolled;

		/// <summary>The page shown; setting it selects the page (kept within the adapter's pages).</summary>
		public int CurrentItem
		{
			get { return _currentItem; }
			set { SetCurrentItem(value, true); }
		}

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			int count = Adapter == null ? 0 : Adapter.Count;
			item = System.Math.Max(0, System.Math.Min(item, count - 1));
			if (count == 0 || item == _currentItem)
				return;
			_currentItem = item;
			_dirty = true;
			if (_laidOut)
				Populate();
			PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0f, 0));
			PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
			PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(ScrollStateIdle));
		}

		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position)
			{
				Position = position;
			}

			public int Position { get; }
		}

		public class PageScrollStateChangedEventArgs : EventArgs
		{
			public PageScrollStateChangedEventArgs(int state)
			{
				State = state;
			}

			public int State { get; }
		}

		public class PageScrolledEventArgs : EventArgs
		{
			public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
			{
				Position = position;
				PositionOffset = positionOffset;
				PositionOffsetPixels = positionOffsetPixels;
			}

			public int Position { get; }
			public float PositionOffset { get; }
			public int PositionOffsetPixels { get; }
		}
	}

	public class PagerTabStrip : ViewGroup
	{
		public PagerTabStrip(Context context) : base(context)
		{
		}

		public PagerTabStrip(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>The colour (ARGB) of the line under the selected tab.</summary>
		public int TabIndicatorColor { get; private set; }

		public void SetTabIndicatorColorResource(int resId)
		{
			TabIndicatorColor = Resources.GetColor(resId).ToArgb();
		}
	}
}

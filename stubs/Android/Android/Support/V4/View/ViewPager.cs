// Stand-in for the support library's ViewPager, PagerAdapter and PagerTabStrip (Android.Support.V4.View).
using System;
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
	}

	public class ViewPager : ViewGroup
	{
		public const int ScrollStateIdle = 0;
		public const int ScrollStateDragging = 1;

		int _currentItem;

		public ViewPager(Context context) : base(context)
		{
		}

		public PagerAdapter Adapter { get; set; }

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

		/// <summary>The colour (ARGB) of the line under the selected tab.</summary>
		public int TabIndicatorColor { get; private set; }

		public void SetTabIndicatorColorResource(int resId)
		{
			TabIndicatorColor = Resources.GetColor(resId).ToArgb();
		}
	}
}

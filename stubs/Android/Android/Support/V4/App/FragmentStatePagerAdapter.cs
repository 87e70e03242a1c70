// Stand-in for the support library's FragmentStatePagerAdapter: pages of a ViewPager that are fragments.
namespace Android.Support.V4.App
{
	/// <summary>A page is the fragment GetItem gives, added to the manager with the pager as its container; a page the pager lets go is removed.</summary>
	public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		protected FragmentStatePagerAdapter(FragmentManager fm)
		{
			FragmentManager = fm;
		}

		/// <summary>The manager the page fragments are added to.</summary>
		public FragmentManager FragmentManager { get; }

		public abstract Fragment GetItem(int position);

		internal override object InstantiatePage(Android.Support.V4.View.ViewPager pager, int position)
		{
			var fragment = GetItem(position);
			FragmentManager.Store.Add(fragment, null, pager.Id, pager);
			return fragment;
		}

		internal override void DestroyPage(Android.Support.V4.View.ViewPager pager, int position, object page)
		{
			FragmentManager.Store.Remove((Fragment)page);
		}

		internal override Android.Views.View ViewOfPage(object page)
		{
			return ((Fragment)page).View;
		}
	}
}

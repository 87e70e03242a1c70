// Stand-in for the support library's FragmentStatePagerAdapter: pages of a ViewPager that are fragments.
namespace Android.Support.V4.App
{
	public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		protected FragmentStatePagerAdapter(FragmentManager fm)
		{
			FragmentManager = fm;
		}

		/// <summary>The manager the page fragments are added to.</summary>
		public FragmentManager FragmentManager { get; }

		public abstract Fragment GetItem(int position);
	}
}

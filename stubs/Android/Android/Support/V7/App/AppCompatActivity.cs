// Stand-in for the support library's AppCompatActivity, ActionBar and ActionBarDrawerToggle (Android.Support.V7.App).
using Android.App;
using Android.Content.Res;
using Android.Support.V4.Widget;
using Android.Views;

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		public ActionBar SupportActionBar { get; private set; }

		/// <summary>Makes the toolbar the activity's action bar.</summary>
		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
		{
			SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
		}
	}

	public class ActionBar : Java.Lang.Object
	{
		internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar)
		{
			Toolbar = toolbar;
		}

		public Android.Support.V7.Widget.Toolbar Toolbar { get; }

		public string Title { get; set; }

		public bool DisplayHomeAsUpEnabled { get; private set; }

		public bool HomeButtonEnabled { get; private set; }

		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
		{
			DisplayHomeAsUpEnabled = showHomeAsUp;
		}

		public void SetHomeButtonEnabled(bool enabled)
		{
			HomeButtonEnabled = enabled;
		}
	}

	/// <summary>Ties the toolbar's home button to the drawer: a tap on it opens or closes the drawer.</summary>
	public class ActionBarDrawerToggle : Java.Lang.Object
	{
		readonly DrawerLayout _drawerLayout;

		public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			_drawerLayout = drawerLayout;
		}

		/// <summary>Matches the indicator to the drawer's state; the stand-in draws no indicator.</summary>
		public void SyncState()
		{
		}

		public void OnConfigurationChanged(Configuration newConfig)
		{
			SyncState();
		}

		public bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item == null || item.ItemId != Android.Resource.Id.Home)
				return false;
			if (_drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
				_drawerLayout.CloseDrawers();
			else
				_drawerLayout.OpenDrawer((int)GravityFlags.Start);
			return true;
		}
	}
}

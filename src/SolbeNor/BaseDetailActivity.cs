/*
 * Base class for detail screens. A subclass sets a layout with my_toolbar and tvToolbarTitle, then
 * calls Init and sets its heading through SetTitleText, because the action bar's own title is left
 * blank. OnCreate registers a keep-screen-on receiver and raises the shared ActivityStackCount;
 * OnDestroy unregisters the receiver and lowers the count. Back and the toolbar Home button both
 * go through GoToMain. When this is the only counted activity, GoToMain starts MainActivity on a
 * fresh task instead of just closing the screen.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Fragment = Android.Support.V4.App.Fragment;
using Android.Content;
using Android.Views;
using Telladex.Core;
using Java.Lang;
using Telladex.Core.I18n;
using Android.Widget;

namespace SolbeNor
{
	[Activity]
	public abstract class BaseDetailActivity : AppCompatActivity
	{		
		/// <summary>
		/// Set to true in OnResume and false in OnPause, so it shows whether the activity is in the
		/// foreground.
		/// </summary>
		protected bool IsVisible = false;

		TextView _tvTitle;
		HandleKeepScreenOnReceiver _keepScreenOnReceiver;

		protected BaseDetailActivity ()
		{			
		}

		/// <summary>
		/// Must run after the layout is set, because FindViewById finds nothing before then;
		/// SetTitleText uses _tvTitle and so needs Init first.
		/// </summary>
		public void Init()
		{
			var toolbar = this.FindViewById<Android.Support.V7.Widget.Toolbar> (Resource.Id.my_toolbar);
			SetSupportActionBar (toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			SupportActionBar.SetHomeButtonEnabled (true);
            SupportActionBar.Title = "";

			_tvTitle = this.FindViewById<TextView> (Resource.Id.tvToolbarTitle);
		}

		public void SetTitleText(I18nString t)
		{
			_tvTitle.Text = (string)t;
		}

		public void SetTitleText(string t)
		{
			_tvTitle.Text = t;
		}

		protected override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			if (Utils.IsNewerThanKitKat)
			{
				Window.SetStatusBarColor(Resources.GetColor(Resource.Color.primary_dark));
			}
			_keepScreenOnReceiver = HandleKeepScreenOnReceiver.RegisterReceivers(this);
            AndroidConsts.Instance.ActivityStackCount++;
		}

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.UnregisterReceiver(_keepScreenOnReceiver);
            AndroidConsts.Instance.ActivityStackCount--;
        }

        public override void OnBackPressed()
        {
            if (!GoToMain())
            {
                base.OnBackPressed();
            }
        }  

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {
			case Android.Resource.Id.Home:
                if (GoToMain())
                {
                    // GoToMain has already started MainActivity with ClearTask, which clears this
                    // task, so Finish is skipped.
                    return false;
                }
                Finish ();
				return true;
			}	

			return base.OnOptionsItemSelected (item);
		}

        protected override void OnResume()
        {
            base.OnResume();
            IsVisible = true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            IsVisible = false;
        }

        bool GoToMain()
        {
            // A detail screen opened from another counted activity sees 2 or more and takes the
            // normal back path; opened alone it sees 1.
            if (AndroidConsts.Instance.ActivityStackCount > 1)
            {
                return false;
            }
            var mainIntent = new Intent(this, typeof(MainActivity));
            mainIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(mainIntent);
            OverridePendingTransition(0, Resource.Animation.fade_out);
            return true;
        }
	}
}

/*
 * Hosts the main screen inside a navigation drawer and restarts itself to switch theme when a cook
 * process starts or stops. SetTheme picks the ActiveCook style while Cook.Instance reports an
 * active cook process and records that choice in a static flag. HandleCookActive compares incoming
 * events with that flag and marks a reload, which OnResume performs by relaunching the activity in
 * a cleared task. The update dialog's shown state lives in a retained fragment, and a
 * per-orientation background bitmap is cached in static weak references. Subscriptions, the
 * screen-on receiver and the stack count taken in OnCreate are released in OnDestroy.
 */
using System;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Content;
using Android.Graphics;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;

namespace SolbeNor
{
    [Activity()]
	public class MainActivity : AppCompatActivity
    {
		/// <summary>
		/// These are static so a later instance, such as one recreated after rotation, can reuse
		/// the bitmap. They are weak so they don't keep the bitmap alive on their own.
		/// </summary>
		public static WeakReference<Bitmap> WRefLandBg;
		public static WeakReference<Bitmap> WRefPortBg;



        /// <summary>
        /// The flag is static, so whichever instance handles the next cook event knows which theme
        /// was last applied.
        /// </summary>
        public override void SetTheme(int resid)
        {

            if (Cook.Instance.CookProcessActive)
            {
                _activeCookProcessThemeLoaded = true;
                base.SetTheme(Resource.Style.ActiveCook);
            }
            else
            {
                _activeCookProcessThemeLoaded = false;
                base.SetTheme(resid);
            }
        }

        private ActionBarDrawerToggle _drawerToggle;
        private DrawerLayout _drawerLayout;
        public const string INTENT_UPDATE_NEEDED = "UPDATE_NEEDED";
        private MainRetainedFragment _data;
        private bool _needToReloadTheme = false;
        private static bool _activeCookProcessThemeLoaded;
        private HandleKeepScreenOnReceiver _keepScreenOnReceiver;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);


			// this means I want the backgroundImage underneath both the translucent status bar and translucent navigation bar
			Window.AddFlags (WindowManagerFlags.TranslucentStatus);
			Window.AddFlags (WindowManagerFlags.TranslucentNavigation);
			this.Title = "";


            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main);
            // The "maindata" tag finds a fragment retained from an earlier instance. Only a newly
            // created one has ShowUpdateAvailable reset, so a dialog already shown isn't shown
            // again after recreation.
            _data = FragmentManager.FindFragmentByTag<MainRetainedFragment>("maindata");
            if (_data == null)
            {
                _data = new MainRetainedFragment();
                FragmentManager.BeginTransaction().Add(_data, "maindata").Commit();
                _data.ShowUpdateAvailable = false;
            }

            // The returned receiver is kept so that OnDestroy can unregister it.
            _keepScreenOnReceiver = HandleKeepScreenOnReceiver.RegisterReceivers (this);

            _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            _drawerToggle = new ActionBarDrawerToggle(this, _drawerLayout, toolbar, Resource.String.app_name, Resource.String.app_name);
            _drawerLayout.DrawerStateChanged += HandleDrawerStateChanged;


            // Incremented here and decremented in OnDestroy, so the count follows live instances
            // of this activity.
            AndroidConsts.Instance.ActivityStackCount++;

            Cook.Instance.CookActive += HandleCookActive;
            DuroLib.Instance.DuroLibUpdateAvailable += HandleDuroLibUpdateAvailable;

			// The subscription only catches later events, so an update that is already flagged is
			// handled right away.
			if (DuroLib.Instance.UpdateAvailable) {
				HandleDuroLibUpdateAvailable (null, true);
			}


			//async calls of this LoadBackground() method are necessary in this location because the opening animation will look bad.
			LoadBackground (FindViewById<ImageView> (Resource.Id.backgroundImageView));
        }


        protected override void OnResume()
        {
            base.OnResume();
            if (_needToReloadTheme)
            {
                // The flag is cleared before restarting so the new launch doesn't loop.
                // NewTask|ClearTask replaces the task with a fresh MainActivity, whose SetTheme
                // applies the theme that matches the current cook state.
                _needToReloadTheme = false;
                var intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            }
        }


		/// <summary>
		/// Loads the portrait or landscape version of duroLib.BackgroundImage asynchronously.  Disposes of the other version of duroLib.BackgroundImage.
		/// I made it async because the .Dispose() operation can aparently be blocking for massive bitmaps.
		/// </summary>
		async void LoadBackground(ImageView img)
		{
			Bitmap bgBmp;
			if (Utils.CurrentOrientation == Android.Content.Res.Orientation.Landscape) {
				// A cached bitmap is reused only while the weak reference still holds it and its
				// Handle is non-zero. Otherwise it is reloaded for the visible frame and cached
				// again.
				if (WRefLandBg == null || WRefLandBg.TryGetTarget(out bgBmp) == false || bgBmp.Handle == IntPtr.Zero) {
					bgBmp = await Utils.GetDuroLibBmp (DuroLib.Instance.BackgroundImage, Utils.VisibleFrame (this), true);
					WRefLandBg = new WeakReference<Bitmap> (bgBmp);
				}

				Bitmap otherBmp;
				// The other orientation's bitmap is disposed and its reference cleared, then both
				// the managed and Java collectors are asked to run, so only one background stays
				// in memory.
				if (WRefPortBg != null && WRefPortBg.TryGetTarget (out otherBmp)) { 
					otherBmp.Dispose ();
					WRefPortBg = null;

					System.GC.Collect ();
                    Java.Lang.JavaSystem.Gc();
                }
			} else {
				if (WRefPortBg == null || WRefPortBg.TryGetTarget (out bgBmp) == false || bgBmp.Handle == IntPtr.Zero) {
					bgBmp = await Utils.GetDuroLibBmp (DuroLib.Instance.BackgroundImage, Utils.VisibleFrame (this), true);
					WRefPortBg = new WeakReference<Bitmap> (bgBmp);
				}


				Bitmap otherBmp;
				if (WRefLandBg != null && WRefLandBg.TryGetTarget (out otherBmp)) {
					otherBmp.Dispose ();
					WRefLandBg = null;

					System.GC.Collect ();
                    Java.Lang.JavaSystem.Gc();
                }
			}

			img.SetImageBitmap(bgBmp);
		}



		
		void HandleDuroLibUpdateAvailable(object sender, bool e)
		{
			// The dialog is shown only if it hasn't been shown for the retained fragment and no
			// cook process is running, and it is built on the UI thread.
			if (_data.ShowUpdateAvailable == false && !Cook.Instance.CookProcessActive) {
				RunOnUiThread (() => {
                    try{
                        TextDialogFragment f = new TextDialogFragment(AlertKind.INFO, AlertButtonKind.NO_YES,
                            (string)new I18nString(General.Messages.UpdateAvailable, "Es ist ein Sortiment-Update verfügbar, wollen Sie dieses runterladen?"),
                            posButton: ()=> StartActivity(typeof(UpdateActivity)));
                        f.Show(FragmentManager, "TAG");
                        // The flag is set only after Show returns, so if Show throws, the flag
                        // stays false and a later event can try again.
                        _data.ShowUpdateAvailable = true;

                    }
                    catch(Java.Lang.RuntimeException){
                        // tried to pop up a dialog after app had been destroyed
                    }
				});
			}
		}

		/// <summary>
		/// A cook starting (e true) always marks a reload. A cook ending marks one only while the
		/// ActiveCook theme is loaded, so the normal theme can come back. Otherwise nothing
		/// happens.
		/// </summary>
		void HandleCookActive(object sender, bool e)
		{
			//If loading or unloading an active cook
			//this will cause the new UI theme to load on the next resume
			//via reloading the MainActivity
			if (e || _activeCookProcessThemeLoaded) {
				_needToReloadTheme = true;
			}
		}

        void HandleDrawerStateChanged(object sender, DrawerLayout.DrawerStateChangedEventArgs e)
        {
            // Calling SyncState here and in OnPostCreate keeps the toggle icon matching the
            // drawer's state.
            _drawerToggle.SyncState();
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            _drawerToggle.SyncState();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            _drawerToggle.OnConfigurationChanged(newConfig);
        }

        public override void OnBackPressed()
        {
            // Back closes an open start drawer first. Only with the drawer closed does back leave
            // the activity.
            if (_drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                _drawerLayout.CloseDrawers();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toggle consumes taps on the toolbar's drawer button before normal menu handling.
            if (_drawerToggle.OnOptionsItemSelected(item))
            {
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            AndroidConsts.Instance.ActivityStackCount--;
            _drawerLayout.DrawerStateChanged -= HandleDrawerStateChanged;
            Cook.Instance.CookActive -= HandleCookActive;
            DuroLib.Instance.DuroLibUpdateAvailable -= HandleDuroLibUpdateAvailable;
			UnregisterReceiver (_keepScreenOnReceiver);
		}

		public override void OnLowMemory()
		{
			base.OnLowMemory ();
			DebugPrinter.WriteLine(" ==================== LOW MEMORY (main) ===================== ");
		}
    }
}

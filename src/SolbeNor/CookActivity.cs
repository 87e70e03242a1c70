/*
 * Runs one cooking screen: a pager of cook pages drawn over a background image, backed by a
 * started and bound CookService. OnCreate starts and binds the service, then finds or creates a
 * retained fragment that keeps pager visibility and the user's variant, amount and persons choices
 * across recreation. LoadViews then builds the pages through PresentedCookItem. The pager fades in
 * once the background bitmap is loaded and the activity has started, or after a one second
 * fallback. Whether the process page is visible is tracked locally, reported to the bound service,
 * and used to route the volume keys to the notification stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V4.View;
using Android.Graphics;
using Android.Media;
using System.Threading.Tasks;
using Telladex.Helpers;
using Telladex.DataAccess;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;

namespace SolbeNor
{
    /// <summary>
    /// Activity of cook process
    /// </summary>
    [Activity (Theme = "@style/ThemeDetail", ParentActivity=typeof(MainActivity), LaunchMode=Android.Content.PM.LaunchMode.SingleTask)]	
	public class CookActivity : BaseDetailActivity
	{
		/// <summary>
		/// Intent extra; when true, LoadViews moves the pager to the process page after building
		/// it.
		/// </summary>
		public const string INTENT_SHOW_PROCESS = "SHOWPROCESS";
        /// <summary>
        /// Intent extra; when true, LoadViews first makes the item being cooked in Cook.Instance
        /// the upcoming presented item, and OnNewIntent reloads the pages for it.
        /// </summary>
        public const string INTENT_LOAD_CURRENT_COOKED_ITEM = "LOADCURRENTCOOKEDITEM";

        ViewPager _vp; //Pager with cook pages. First Page: Variantchooser -> Second page: Setupprocess -> last and third page: CookProcess
        CookPageAdapter _cpa; //adapter for pager
        /// <summary>
        /// Set through the out parameter of SetupFragments; HandlePageSelected and OnResume compare
        /// pager positions against it.
        /// </summary>
        int _processPageID; //the id of cook process page
        /// <summary>
        /// Together with _activityStarted, lets OnStart and HandleBitmapLoaded agree on which of
        /// them shows the pager, whichever runs first.
        /// </summary>
        bool _bmpLoaded; //is background image loaded?
        bool _activityStarted; //is the activity started?
        /// <summary>
        /// Binder is dereferenced in HandlePageSelected, OnResume and OnPause only when this is
        /// true.
        /// </summary>
        public bool IsBound { get; set; } //service is bound
        public CookServiceBinder Binder { get; set; }
        CookServiceConnection _cookServiceConnection; //connection to cookservice
        bool _cookProcessVisibility; //is timer and image Sequence of the first recipe item visible? -> To set the volume buttons hardware to the timer view
        ImageView _imgViewBg; //the background image

        CookSetup _cookSetup; //Calculated coocksetup to create fields and setup pages according to this setup
        IMenuItem _menuHint, _menuFavorite;
        private RetainedFragment _data; //fragment to save some activity states
        /// <summary>
        /// Reads false and ignores writes while no retained fragment is attached yet.
        /// </summary>
        public bool CookProcessFinished
        {
            get
            {
                if (_data == null)
                    return false;
                return _data.CookProcessFinished;
            }
            set
            {
                if (_data != null)
                    _data.CookProcessFinished = value;
            }
        }
        /// <summary>
        /// With RetainInstance set, the same instance survives configuration changes and is found
        /// again by tag in OnCreate, so its values outlive the activity. A value of -1 in the
        /// Chosen properties means "use the default".
        /// </summary>
        internal class RetainedFragment : Fragment
        {
            public bool CookPagerVisible { get; set; } //is the coockpager with pages visible or only the background
            public int ChosenVariantPosition { get; set; } //the chosen recipe or the first variant if singleitem is selected (parameter from mainactivity) -1 means not set to use default variant
            public int ChosenAmountPosition { get; set; } //for singleitem only the selected int-filling-size (1, 100, 100 kg, custom int)
            public int ChosenPersons { get; set; } //restore the selected persons if was set before with the plus/minus buttons - in case of orientation change
            public bool CookProcessFinished { get; set; } //if cooking process finished - load last page

            /// <summary>
            /// Runs only when the fragment is first created, not again for a retained instance, so
            /// the defaults never overwrite choices kept across a rotation.
            /// </summary>
            public override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                CookPagerVisible = false;
                ChosenVariantPosition = -1;
                ChosenAmountPosition = -1;
                ChosenPersons = -1;

                CookProcessFinished = false;

                RetainInstance = true; 
            } 
        }
		/// <summary>
		/// The service is started before it is bound, so it keeps running after UnbindService;
		/// OnDestroy stops it only when no cook process is active.
		/// </summary>
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

            StartService(new Intent(this, typeof(CookService)));

            SetContentView(Resource.Layout.Cook);
            Init();

            // Provisional setup; LoadViews assigns _cookSetup again on every path that does not
            // finish the activity.
            switch (PresentedCookItem.Instance.UpComingCookKind)
            {
                case CookKind.SINGLE:
                    _cookSetup = new CookSetup(CookKind.SINGLE, PresentedCookItem.Instance.UpComingCookItem);
                    break;
                case CookKind.RECIPE:
                    _cookSetup = new CookSetup(CookKind.RECIPE, PresentedCookItem.Instance.UpComingCookItem);
                    break;
                case CookKind.MANUAL:
                default:
                    _cookSetup = new CookSetup(CookKind.MANUAL);
                    break;
            }

            // Looks up the retained fragment under the same tag it is added with below.
            _data = FragmentManager.FindFragmentByTag<RetainedFragment>("cookretaindata");

            if (_data == null)
            {
                _data = new RetainedFragment();
                FragmentManager.BeginTransaction().Add(_data, "cookretaindata").Commit();
                // Run now, so its OnCreate sets the "not set" values before LoadViews reads them
                // and does not reset the choices written after.
                FragmentManager.ExecutePendingTransactions();
                _data.CookPagerVisible = false;
            }
           
            // The connection gets this activity; Bound below is the hook it can call once the
            // binding is ready.
            var serviceIntent = new Android.Content.Intent(this, typeof(CookService));

            _cookServiceConnection = new CookServiceConnection(this);
            BindService(serviceIntent, _cookServiceConnection, Bind.AutoCreate);
            
            var pts = FindViewById<Android.Support.V4.View.PagerTabStrip>(Resource.Id.cookpagertabstrip);
            pts.SetTabIndicatorColorResource(Resource.Color.normal_green);

            _bmpLoaded = false;
            _activityStarted=false;
            _imgViewBg = FindViewById<ImageView>(Resource.Id.cookImageViewBg);
            _imgViewBg.Click += HandleImgBackgroundClick;

            // Handlers on these singletons hold a reference to this activity; OnDestroy removes
            // each of them.
            BitmapCache.Instance.BitmapLoaded += HandleBitmapLoaded;
            PresentedCookItem.Instance.PresentedCookItemChanged += PresentedCookItemChanged;
            PresentedCookItem.Instance.PresentedCookItemSettingsChanged += PresentedCookItemSettingsChanged;

            LoadViews(this.Intent);
		}

        /// <summary>
        /// With LaunchMode SingleTask, a relaunch of this activity arrives here instead of creating
        /// a new one. Pages are rebuilt only when the cooked setup differs from the presented one
        /// in kind or item and the intent asks for the cooked item. In every other case the current
        /// pages stay, and INTENT_SHOW_PROCESS is not acted on.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            if (Cook.Instance.CookSetup.Kind!=PresentedCookItem.Instance.Setup.Kind || Cook.Instance.CookSetup.CookItem!=PresentedCookItem.Instance.Setup.CookItem)
                if (intent != null)
                    if (intent.GetBooleanExtra(CookActivity.INTENT_LOAD_CURRENT_COOKED_ITEM, false))
                    {
                        // The retained choices are those of the item shown, not of the cooked one.
                        _data.ChosenVariantPosition = _data.ChosenAmountPosition = _data.ChosenPersons = -1;
                        LoadViews(intent);
                    }
            
        }
        /// <summary>
        /// Clears the old pages and picks the setup. If a cook process is running for the upcoming
        /// item, or both are manual, the live Cook setup is reused so the pages show the running
        /// process. Otherwise a fresh setup is built and tracked when statistics are allowed. Any
        /// exception is tracked as an error and finishes the activity before the pager is wired.
        /// </summary>
        void LoadViews(Intent i)
        {
            if (_cpa != null)
                _cpa.ClearPages();

            if (i.GetBooleanExtra(CookActivity.INTENT_LOAD_CURRENT_COOKED_ITEM, false))
                PresentedCookItem.Instance.SetUpComingCookItem(Cook.Instance.CookSetup.Kind, Cook.Instance.CookSetup.CookItem);

            // Example: Cook is active on item A. If A is presented, its running setup is reused;
            // if B is presented, a new setup for B is built below.
            if (Cook.Instance.CookProcessActive && (PresentedCookItem.Instance.UpComingCookItem == Cook.Instance.CookSetup.CookItem ||
                (Cook.Instance.CookSetup.Kind == CookKind.MANUAL && PresentedCookItem.Instance.UpComingCookKind == CookKind.MANUAL)))
                _cookSetup = Cook.Instance.CookSetup;
            else
            {
                // Assigned before the try so the error event can still be sent when the setup
                // constructor throws before ID and caption are read.
                string cookItemID = "";
                string cookItemCaption = "";

                try
                {
                    switch (PresentedCookItem.Instance.UpComingCookKind)
                    {
                        case CookKind.SINGLE:
                            _cookSetup = new CookSetup(CookKind.SINGLE, PresentedCookItem.Instance.UpComingCookItem);
                            cookItemID = _cookSetup.CookItem.ID;
                            cookItemCaption = _cookSetup.CookItem.Caption;
                            break;
                        case CookKind.RECIPE:
                            _cookSetup = new CookSetup(CookKind.RECIPE, PresentedCookItem.Instance.UpComingCookItem);
                            cookItemID = _cookSetup.CookItem.ID;
                            cookItemCaption = _cookSetup.CookItem.Caption;
                            break;
                        case CookKind.MANUAL:
                        default:
                            _cookSetup = new CookSetup(CookKind.MANUAL);
                            // Manual cooking has no cook item, so the enum's numeric value and
                            // name stand in as ID and caption.
                            cookItemID = ((int)CookKind.MANUAL).ToString();
                            cookItemCaption = CookKind.MANUAL.ToString();
                            break;
                    }
                    if ((bool)TelladexRepository.Instance.AllowUsageStatistics)
                    {
                        string trackID = CommonConsts.Insights.TrackID.SHOW_COOK_ITEM;
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        dict.Add(CommonConsts.Insights.COOK_ITEM_ID, cookItemID);
                        dict.Add(CommonConsts.Insights.COOK_ITEM_NAME, cookItemCaption);

                        Xamarin.Insights.Track(trackID, dict);
                    }
                }
                catch (Exception)
                {
                    if ((bool)TelladexRepository.Instance.AllowUsageStatistics)
                    {
                        string trackID = CommonConsts.Insights.TrackID.ERROR_SHOW_COOK_ITEM;
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        dict.Add(CommonConsts.Insights.COOK_ITEM_ID, cookItemID);
                        dict.Add(CommonConsts.Insights.COOK_ITEM_NAME, cookItemCaption);

                        Xamarin.Insights.Track(trackID, dict);
                    }
                    // Leaves _vp unset when this is the first load, which OnDestroy checks for.
                    this.Finish();
                    return;
                }
            }

            // Passes the retained choices so rebuilt pages restore the earlier variant, amount and
            // persons; -1 makes them use defaults.
            PresentedCookItem.Instance.SetupFragments(this, SupportFragmentManager, _cookSetup, out _cpa, out _processPageID, 
                _data.ChosenVariantPosition, _data.ChosenAmountPosition, _data.ChosenPersons);
            PresentedCookItem.Instance.SetupActivity(this, _imgViewBg, _cookSetup);

            _vp = FindViewById<ViewPager>(Resource.Id.cookviewPager);
            _vp.Adapter = _cpa;
            _vp.PageSelected+=HandlePageSelected;
            _vp.PageScrollStateChanged += HandlePageScrollStateChanged;

            // Restores retained visibility. A hidden pager waits for ShowCookPagerAnimated; an
            // already visible one (after a rotation, for example) only fades the background in
            // after 200 ms.
            if (!_data.CookPagerVisible)
                _vp.Visibility = ViewStates.Gone;
            else
            {
                var anim = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.FadeInAnim);
                anim.StartOffset = 200;
                _imgViewBg.StartAnimation(anim);           
            }
            if (i.GetBooleanExtra(CookActivity.INTENT_SHOW_PROCESS, false))
                _vp.SetCurrentItem(_processPageID, true);
        }
        /// <summary>
        /// The adapter's requested title refresh is held while the pager scrolls and applied with
        /// one NotifyDataSetChanged once the state is idle.
        /// </summary>
        void HandlePageScrollStateChanged(object sender, ViewPager.PageScrollStateChangedEventArgs e)
        {
            _cpa.ScrollState = e.State;
            if (e.State == ViewPager.ScrollStateIdle && _cpa.NeedTitleUpdate)
            {
                _cpa.NeedTitleUpdate = false;
                _cpa.NotifyDataSetChanged();
            }
        }
        /// <summary>
        /// Jumps to the adapter's last position; does nothing before LoadViews has created the
        /// pager.
        /// </summary>
        public void  LoadLastPage()
        {
            if (_vp != null)
                _vp.SetCurrentItem(_vp.Adapter.Count-1, true);
        }
        /// <summary>
        /// Stores the user's setting in the retained fragment so the next SetupFragments call
        /// restores it. Recipes keep persons; single items keep the filling, cast to int, as the
        /// amount position.
        /// </summary>
        private void PresentedCookItemSettingsChanged(object sender, CookSetup e)
        {
            if (e.Kind == CookKind.RECIPE)
                _data.ChosenPersons = e.Persons;
            if (e.Kind == CookKind.SINGLE)
                _data.ChosenAmountPosition = (int)e.Filling;
        }
        private void PresentedCookItemChanged(object sender, CookSetup e) //CookItem or Variant changed by the user
        {
            // IndexOf yields -1 when the variant is not in the list, which is also the "not set"
            // value.
            if (e.Kind != CookKind.MANUAL)
                _data.ChosenVariantPosition = e.CookItem.Variants.IndexOf(e.Variant);
        }

        /// <summary>
        /// If the bitmap already arrived, the pager is shown with a 250 ms offset. Otherwise a
        /// background task waits one second and then shows it anyway. Example: the bitmap loads 400
        /// ms after start, so HandleBitmapLoaded shows the pager; at one second _bmpLoaded is still
        /// false, so the task calls ShowCookPagerAnimated again, which does nothing because the
        /// pager is already visible.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            _activityStarted = true;
            DebugPrinter.WriteLine("cookactivity started");
            if (_bmpLoaded)
                ShowCookPagerAnimated(250);
            else //background was not loaded on oncreate -> maybe user is too fast
            {
                 Task.Factory.StartNew(async () =>
                    {
                        await Task.Delay(1000); //wait until background is loaded
                        if (!_bmpLoaded)
                        {
                            // Set before the UI call so a later HandleBitmapLoaded does not try to
                            // show the pager again.
                            _bmpLoaded = true;
                            this.RunOnUiThread(() => ShowCookPagerAnimated());
                        }
                    });
            }
        }

        /// <summary>
        /// Fires for any path BitmapCache loads, with no filter on the path. Before OnStart it only
        /// records the flag; after OnStart it shows the pager unless the flag is already set.
        /// </summary>
        private void HandleBitmapLoaded(string path)
        {
            DebugPrinter.WriteLine("bmp loaded:" + path);
            if (!_activityStarted) //onStart was not called yet but Bitmap was loaded -> set flag to show the Cookpager if it will be called in the future
                _bmpLoaded = true;
            else if (!_bmpLoaded) //activity was started, but bitmap not loaded - if OnStart was called or will be called
                ShowCookPagerAnimated(250);
        }

        private void HandleImgBackgroundClick(object sender, EventArgs e)
        {
            ToggleCookPagerAnimated();
        }
        /// <summary>
        /// Reports visibility to the service only on transitions, tracked by
        /// _cookProcessVisibility, so selecting other pages repeatedly sends nothing. A finished
        /// process counts as not visible. The adapter's selected position is updated even when no
        /// service is bound.
        /// </summary>
        private void HandlePageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            if (IsBound)
            {
                if (e.Position == _processPageID && !CookProcessFinished)
                {
                    if (!_cookProcessVisibility)
                    {
                        Binder.CookService.CookProcessVisibility(true);
                        _cookProcessVisibility = true;
                    }
                }
                else
                {
                    if (_cookProcessVisibility)
                    {
                        Binder.CookService.CookProcessVisibility(false);
                        _cookProcessVisibility = false;
                    }
                }
            }
            _cpa.SelectedPosition = e.Position;
        }

        /// <summary>
        /// Only while the process page is visible, the volume keys adjust the notification stream
        /// with the system volume UI and consume the event; every other key, or any key at another
        /// time, goes to the base class.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (_cookProcessVisibility)
            {
                if (keyCode == Keycode.VolumeDown) //Control the volume of timer and image sequence if visible
                {
                    AudioManager amanager = (AudioManager)GetSystemService(Context.AudioService);
                    amanager.AdjustStreamVolume(Stream.Notification, Adjust.Lower, VolumeNotificationFlags.ShowUi);
                    return true;
                }
                else if (keyCode == Keycode.VolumeUp)
                {
                    AudioManager amanager = (AudioManager)GetSystemService(Context.AudioService);
                    amanager.AdjustStreamVolume(Stream.Notification, Adjust.Raise, VolumeNotificationFlags.ShowUi);
                    return true;
                }
            }
            return base.OnKeyDown(keyCode, e);
        }

        

        /// <summary>
        /// Keep-screen-on is held only between OnResume and OnPause.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // The service is notified only when bound, and not of a finished process (as in
            // HandlePageSelected). The local flag is set either way so the volume keys work
            // before the binding completes.
            if (_vp.CurrentItem == _processPageID && IsBound && !CookProcessFinished) //if cook process currently visible
            {
                Binder.CookService.CookProcessVisibility(true);
            }
            if (_vp.CurrentItem == _processPageID) //if cook process currently visible
            {
                _cookProcessVisibility = true;
            }
            this.Window.AddFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
        }
        /// <summary>
        /// Hides the process from the service and clears the local flag, so the volume keys return
        /// to their default behaviour and the next OnResume or page selection re-reports.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (IsBound)
            {
                Binder.CookService.CookProcessVisibility(false);
            }
            this.Window.ClearFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
            _cookProcessVisibility = false;
        }
        /// <summary>
        /// Detaches every handler added in OnCreate and LoadViews before unbinding. The service is
        /// stopped only when no cook process is active, so a running cook keeps its service after
        /// the screen closes.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            _imgViewBg.SetImageDrawable(null);
            _imgViewBg.Click -= HandleImgBackgroundClick;

            BitmapCache.Instance.BitmapLoaded -= HandleBitmapLoaded;
            // No pager when the first LoadViews finished for a setup that failed.
            if (_vp != null)
            {
                _vp.PageSelected -= HandlePageSelected;
                _vp.PageScrollStateChanged -= HandlePageScrollStateChanged;
            }

            PresentedCookItem.Instance.PresentedCookItemChanged -= PresentedCookItemChanged;
            PresentedCookItem.Instance.PresentedCookItemSettingsChanged -= PresentedCookItemSettingsChanged;

            UnbindService(_cookServiceConnection);

            if (!Cook.Instance.CookProcessActive)
                StopService(new Android.Content.Intent(this, typeof(CookService)));
        }
        public override void OnLowMemory()
        {
            base.OnLowMemory();

            DebugPrinter.WriteLine(" ==================== LOW MEMORY (cook) ===================== ");
        }

        /// <summary>
        /// Manual cooking gets no menu. The hint item is hidden when the variant's food info has a
        /// blank title. The favorite icon shows whether the presented item is a favorite.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (PresentedCookItem.Instance.Setup.Kind != CookKind.MANUAL)
            {
                MenuInflater.Inflate(Resource.Menu.cookmenu, menu);
                _menuHint = menu.FindItem(Resource.Id.menuhint);
                if (string.IsNullOrWhiteSpace(_cookSetup.Variant.FoodInfo.Title))
                    _menuHint.SetVisible(false);
                else
                    _menuHint.SetTitle((string)new I18nString(General.Hint, "Hinweis"));

                _menuFavorite = menu.FindItem(Resource.Id.menufavorite);
                _menuFavorite.SetTitle((string)new I18nString(General.Favorites, "Favoriten"));
                if (Telladex.Helpers.Favorite.Is(PresentedCookItem.Instance.Setup.CookItem))
                {
                    _menuFavorite.SetIcon(ResourceGen.GetDrawableResourceIdByName(CommonConsts.Images.Settings.FAVORITE_ON));
                }
                else
                {
                    _menuFavorite.SetIcon(ResourceGen.GetDrawableResourceIdByName(CommonConsts.Images.Settings.FAVORITE_OFF));
                }
            }
            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// Every branch also falls through to the base implementation, whose result is returned.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menuhint:
                    TextDialogFragment tdf;
                    if (string.IsNullOrWhiteSpace(_cookSetup.Variant.FoodInfo.Title))
                        tdf = new TextDialogFragment(AlertKind.TIP, AlertButtonKind.OK, _cookSetup.Variant.FoodInfo.Body);
                    else
                        tdf = new TextDialogFragment(AlertKind.TIP, AlertButtonKind.OK, _cookSetup.Variant.FoodInfo.Body, null, null, _cookSetup.Variant.FoodInfo.Title);
                    tdf.Show(FragmentManager, "cookhint");
                    break;
                case Resource.Id.menufavorite:
                    // Saves the opposite of the current favorite state, then checks Favorite.Is
                    // again to choose the icon.
                    TelladexRepository.Instance.SaveCookItemExtraData(_cookSetup.CookItem, Favorite.Is(_cookSetup.CookItem) ? false : true);
                    if (Favorite.Is(_cookSetup.CookItem))
                        _menuFavorite.SetIcon(ResourceGen.GetDrawableResourceIdByName(CommonConsts.Images.Settings.FAVORITE_ON));
                    else
                        _menuFavorite.SetIcon(ResourceGen.GetDrawableResourceIdByName(CommonConsts.Images.Settings.FAVORITE_OFF));
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        public void Bound()
        {
            // A new activity (the notification, a rotation) is bound only after OnResume, so a
            // process page shown by then is reported here, as HandlePageSelected would.
            if (_cookProcessVisibility && !CookProcessFinished)
                Binder.CookService.CookProcessVisibility(true);
        }
        /// <summary>
        /// Called from a background image click; the retained flag decides the direction.
        /// </summary>
        public void ToggleCookPagerAnimated()
        {
            if (_data.CookPagerVisible)
                HideCookPagerAnimated();
            else
                ShowCookPagerAnimated();
        }

        /// <summary>
        /// Does nothing if the pager is already visible. It sets the flag and makes the pager
        /// visible before starting the slide-in and background fade, both delayed by the same
        /// offset.
        /// </summary>
        public void ShowCookPagerAnimated(int startOffset = 0)
        {
            if (_data.CookPagerVisible == false)
            {
                _data.CookPagerVisible = true;
                _vp.Visibility = ViewStates.Visible;
                Android.Views.Animations.Animation transAnim = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.CollapseAnimation);
                transAnim.StartOffset = startOffset;
                Android.Views.Animations.Animation bgAnim = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.FadeInAnim);
                bgAnim.StartOffset = startOffset;
                _imgViewBg.StartAnimation(bgAnim);
                _vp.StartAnimation(transAnim);
            }
        }

        /// <summary>
        /// The flag is cleared at once, but the pager stays visible until the expand animation
        /// ends; TransAnim_AnimationEnd then sets it to Gone. Fresh animation objects are loaded on
        /// each call.
        /// </summary>
        public void HideCookPagerAnimated()
        {
            if (_data.CookPagerVisible == true)
            {
                _data.CookPagerVisible = false;
                Android.Views.Animations.Animation transAnim = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.AnimExpand);
                transAnim.AnimationEnd += TransAnim_AnimationEnd;
                Android.Views.Animations.Animation bgAnim = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.FadeOutAnim);

                _vp.StartAnimation(transAnim);
                _imgViewBg.StartAnimation(bgAnim);
            }
        }

        void TransAnim_AnimationEnd(object sender, Android.Views.Animations.Animation.AnimationEndEventArgs e)
        {
            // Hiding only here keeps the pager drawn while the expand animation runs.
            _vp.Visibility = ViewStates.Gone;
            (sender as Android.Views.Animations.Animation).AnimationEnd -= TransAnim_AnimationEnd;
        }
    }
}

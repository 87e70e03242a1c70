/*
 * Runs a first-start setup wizard. The activity hosts a ViewPager of seven fragment pages: text
 * pages, language choice, stove settings, altitude, a Bluetooth hint and usage stats. Two buttons
 * step through the pages; each also leaves for MainActivity at one end, and only finishing on the
 * last page records IntroShown. As the pager scrolls, a per-page image is loaded above it, with a
 * position guard so repeated scroll events do not reload it. Button labels are refreshed when
 * scrolling settles or the language setting changes. PageIndicatorView draws one dot per page,
 * leaving out the first and last pages.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Telladex.Core;
using Telladex.Core.I18n;
using Telladex.DataAccess;
using Telladex.Helpers;
using Telladex.Models;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;

#endregion

namespace SolbeNor
{
    /// <summary>
    /// NoHistory keeps this activity out of the back stack, so once the user moves to MainActivity,
    /// Back does not return to the wizard.
    /// </summary>
    [Activity(NoHistory = true,
        Theme = "@style/ThemeDetail")]
    public class IntroActivity : AppCompatActivity
    {
        #region private members

        private ViewPager _vp;
        private Button _btnLeft;
        private Button _btnRight;
        private ImageView _imgView;
        /// <summary>
        /// Position whose image was last requested; -1 means none yet, so the first LoadPageImage
        /// call always runs.
        /// </summary>
        private int _pageIsLoading;

        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            if (Utils.IsNewerThanKitKat)
                Window.SetStatusBarColor(Resources.GetColor(Resource.Color.DarkMainBlue));
            SetContentView(Resource.Layout.Intro);
            // Reset before the first LoadPageImage below so that call is not skipped by the
            // position guard.
            _pageIsLoading = -1;
            _btnLeft = FindViewById<Button>(Resource.Id.introBtnLeft);
            _btnRight = FindViewById<Button>(Resource.Id.introBtnRight);
            _btnLeft.Click += HandleBtnLeftClick;
            _btnRight.Click += HandleBtnRightClick;
            _imgView = FindViewById<ImageView>(Resource.Id.introImg);
            _vp = FindViewById<ViewPager>(Resource.Id.ivp);
            // The fragment order must match the positions in LoadPageImage's switch; for example,
            // index 4 is the Bluetooth hint, so it gets Page6BluetoothHintImage.
            _vp.Adapter = new IntroPageAdapter(SupportFragmentManager, this, new List<Fragment>
                {
                    new IntroTextPage(new I18nString(Texts.Intro.Page1Welcome,
                        "Herzlich Willkommen bei Telladex Comfort.<br/>Bitte führen Sie vor dem ersten Kochen die Startkonfiguration durch.")),
                    new LanguagePage(),
                    new StovePage(),
                    new AltitudePage(),
                    new IntroTextPage(new I18nString(Texts.Intro.Page6BluetoothHint,
                        "Bitte aktivieren Sie die Bluetoothfunktion in Ihren Systemeinstellungen um mit Ihrem Telladex vor dem Kochen in Verbindung zu treten.")),
                    new AllowUsageStatsPage(),
                    new IntroTextPage(new I18nString(Texts.Intro.Page8End,
                        "Herzlichen Dank, Sie können nun mit dem Kochen beginnen! "
                            + "Den Einrichungsassistent können Sie jederzeit wieder über die Einstellungen aufrufen."
                            + "<br/><br/>Viel Spass und en Guete!"))
                });
            // Scroll events fire only on movement, so the starting page's image and button labels
            // are set up by hand here.
            LoadPageImage(_vp.CurrentItem);

            PageScrolled(_vp.CurrentItem);

            _vp.PageScrollStateChanged += HandlePageScrollStateChanged;
            // PageScrolled fires many times during a drag with the page at the left edge;
            // LoadPageImage's guard turns the repeats into no-ops.
            _vp.PageScrolled += HandlePageStartScroll;
            TelladexRepository.Instance.Language.SettingChanged += HandleLangChanged;

            var indView = FindViewById<PageIndicatorView>(Resource.Id.introBallBar);
            // With adjustments of 1 and 1, the indicator leaves out the welcome and end pages, so
            // 7 pages give 5 dots.
            indView.SetItems(_vp, 1, 1);
        }

        private void HandlePageStartScroll(object sender, ViewPager.PageScrolledEventArgs e)
        {
            LoadPageImage(e.Position);
        }

        private void LoadPageImage(int pos)
        {
            // Skips the load if this position is already showing or loading; it is set before
            // loading, so a repeat call for the same page returns at once.
            if (_pageIsLoading == pos) return;
            _pageIsLoading = pos;

            DebugPrinter.WriteLine("load image " + pos);
            // Image path is the library prefix plus a per-page name; a position outside 0–6 leaves
            // only the prefix.
            var img = DuroLib.Instance.CurrentImagePathPrefix;
            switch (pos)
            {
                case 0:
                    img += Texts.Intro.Page1WelcomeImage();
                    break;
                case 1:
                    img += Texts.Intro.Page2LangSettingImage();
                    break;
                case 2:
                    img += Texts.Intro.Page3StoveSettingImage();
                    break;
                case 3:
                    img += Texts.Intro.Page4AltitudeSettingImage();
                    break;
                case 4:
                    img += Texts.Intro.Page6BluetoothHintImage();
                    break;
                case 5:
                    img += Texts.Intro.Page7UsageStatsImage();
                    break;
                case 6:
                    img += Texts.Intro.Page8EndImage();
                    break;
            }
            // ImageDimensions is computed fresh on each call, so the size follows the current
            // orientation.
            Utils.LoadDuroLibImg(img, this, _imgView, ImageDimensions, true, false, false);
        }

        private void HandleLangChanged(object sender, KeyValuePair<string, string> e)
        {
            // Button labels are I18nString values resolved at assignment, so they are set again to
            // show the new language.
            PageScrolled(_vp.CurrentItem);
        }

        private void HandlePageScrollStateChanged(object sender, ViewPager.PageScrollStateChangedEventArgs e)
        {
            // Labels update only once the pager comes to rest, not while a swipe is still in
            // progress.
            if (e.State == ViewPager.ScrollStateIdle)
            {
                PageScrolled(_vp.CurrentItem);
            }
        }

        private void HandleBtnLeftClick(object sender, EventArgs e)
        {
            // On the first page the left button reads "Later" and opens MainActivity without
            // setting IntroShown.
            if (_vp.CurrentItem != 0)
                _vp.CurrentItem = _vp.CurrentItem - 1;
            else
            {
                // skip startup config, goto main activity
                var intent = new Intent(this, typeof(MainActivity));
                // ReorderToFront brings an existing MainActivity in the task to the front instead
                // of stacking a new one.
                intent.AddFlags(ActivityFlags.ReorderToFront);
                StartActivity(intent);
            }
        }

        private void HandleBtnRightClick(object sender, EventArgs e)
        {
            // Only finishing the last page marks the intro as shown; the flag is stored as the
            // string "True".
            if (_vp.CurrentItem == _vp.Adapter.Count - 1)
            {
                TelladexRepository.Instance.IntroShown.Value = true.ToString();
                // done, go to main
                var intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ReorderToFront);
                StartActivity(intent);
            }
            else
                _vp.CurrentItem = _vp.CurrentItem + 1;
        }

        protected override void OnDestroy()
        {
            // The repository is a shared instance that outlives this activity, so its handler is
            // removed here to stop it calling into a destroyed activity.
            _vp.PageScrollStateChanged -= HandlePageScrollStateChanged;
            _vp.PageScrolled -= HandlePageStartScroll;
            TelladexRepository.Instance.Language.SettingChanged -= HandleLangChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Sets button visibility and labels for the page: the first page offers Later/Now, middle
        /// pages Back/Next, and the last page hides the left button and shows Done.
        /// </summary>
        private void PageScrolled(int pos)
        {
            if (pos == 0)
            {
                _btnLeft.Visibility = ViewStates.Visible;
                _btnLeft.Text = TextFormatter.Upper(new I18nString(Texts.General.Later, "Später"));
                _btnRight.Text = TextFormatter.Upper(new I18nString(Texts.General.Now, "Jetzt"));
            }
            else if (pos == _vp.Adapter.Count - 1)
            {
                //on last
                _btnLeft.Visibility = ViewStates.Invisible;
                _btnRight.Text = TextFormatter.Upper(new I18nString(Texts.General.Done, "Fertig"));
            }
            else
            {
                //on a page
                _btnLeft.Visibility = ViewStates.Visible;
                _btnLeft.Text = TextFormatter.Upper(new I18nString(Texts.General.Back, "Zurück"));
                _btnRight.Text = TextFormatter.Upper(new I18nString(Texts.General.Next, "Weiter"));
            }
        }

        #region private properties

        /// <summary>
        /// The image area is the full display in landscape. In portrait it is 40% of the height on
        /// small/normal screens and 55% on large/xlarge screens.
        /// </summary>
        private Point ImageDimensions
        {
            get
            {
                var size = new Point();
                WindowManager.DefaultDisplay.GetSize(size);

                if (Utils.CurrentOrientation == Android.Content.Res.Orientation.Landscape)
                    return size;

                switch (Utils.ScreenSize)
                {
                    case ScreenLayout.SizeSmall:
                    case ScreenLayout.SizeNormal:
                        // For example, a 1080x1920 normal portrait display gives 1080x768.
                        return new Point(size.X, (int)(size.Y * .4f));
                    case ScreenLayout.SizeLarge:
                    case ScreenLayout.SizeXlarge:
                        return new Point(size.X, (int)(size.Y * .55f));
                }
                // Any other screen size class falls back to the full display size.
                return size;
            }
        }

        #endregion
    }

    /// <summary>
    /// Lists the available languages. Tapping one sets the language setting, which also raises
    /// SettingChanged for the activity and StovePage.
    /// </summary>
    public class LanguagePage : Fragment
    {
        private ListView _lv;
        private TextView _tv;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = inflater.Inflate(Resource.Layout.IntroLang, container, false);
            _tv = v.FindViewById<TextView>(Resource.Id.introLangTv);
            _tv.TextFormatted = Android.Text.Html.FromHtml(new I18nString(Texts.Intro.Page2LangSetting,
                "Bitte wählen Sie die bevorzugte Sprache:"));

            //set up listview
            _lv = v.FindViewById<ListView>(Resource.Id.introLangLv);
            // The adapter and HandleItemClick both build their lists from
            // AvailableSettings.ToList(), so a row position maps to the same entry's key.
            _lv.Adapter = new SettingEntryAdapter(Activity,
                    TelladexRepository.Instance.Language, TelladexRepository.Instance.Language.AvailableSettings.ToList());
            _lv.OverScrollMode = OverScrollMode.Never;
            _lv.ItemClick += HandleItemClick;
            return v;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches the click handler added in OnCreateView.
            _lv.ItemClick -= HandleItemClick;
        }

        private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Stores the tapped entry's key as the new language, then redraws the list so the
            // selection mark moves.
            TelladexRepository.Instance.Language.Value = TelladexRepository.Instance.Language.AvailableSettings.ToList()[e.Position].Key;
            (_lv.Adapter as SettingEntryAdapter).NotifyDataSetChanged();

            // The prompt is rebuilt so it shows at once in the newly chosen language.
            _tv.TextFormatted = Android.Text.Html.FromHtml(new I18nString(Texts.Intro.Page2LangSetting,
                "Bitte wählen Sie die bevorzugte Sprache:"));
        }
    }

    /// <summary>
    /// Shows the stove type, level count and boost settings. Tapping a row opens a list dialog of
    /// that setting's options, and the choice is written back to the setting.
    /// </summary>
    public class StovePage : Fragment
    {
        private ListView _lv;
        private TextView _tv;
        private List<SettingKindDict> _list;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed in OnCreate and removed in OnDestroy, so the handler lasts as long as the
            // fragment.
            TelladexRepository.Instance.Language.SettingChanged += HandleLangChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = inflater.Inflate(Resource.Layout.IntroLang, container, false);
            _tv = v.FindViewById<TextView>(Resource.Id.introLangTv);
            // The prompt ends with an info icon sized to the text; tapping the text opens an
            // explanatory info dialog.
            _tv.TextFormatted = FormattedTextHelper.TextWithTrailingImg(new I18nString(Texts.Intro.Page3StoveSetting,
                    "Bitte geben Sie Ihre Herdart sowie die Anzahl Stufen an:"), _tv.TextSize, CommonConsts.Images.Alerts.INFO);
            _tv.Click += HandleTextViewClick;

            //set up listview
            _lv = v.FindViewById<ListView>(Resource.Id.introLangLv);
            _list = new List<SettingKindDict>
            {
                TelladexRepository.Instance.StoveType,
                TelladexRepository.Instance.StoveLevels,
                TelladexRepository.Instance.StoveBoost,
            };
            // The same three setting objects back both the adapter rows and the _list lookup in
            // HandleItemClick, so row positions match.
            _lv.Adapter = new SettingsAdapter(Activity, _list, false);
            _lv.OverScrollMode = OverScrollMode.Never;
            _lv.ItemClick += HandleItemClick;
            return v;
        }

        private void HandleTextViewClick(object sender, EventArgs e)
        {
            var tdf = new TextDialogFragment(AlertKind.INFO, AlertButtonKind.OK, new I18nString(Texts.Intro.Page3StoveSettingAlert, 
                "Info dass Anweisung als Vorschlag verstanden werden muss, da es zwischen gleichen Herdtypen Leistungsunterschiede gibt..."),
                btnPText: null);
            // Uses the activity's platform FragmentManager, not the support manager that hosts the
            // pager pages.
            tdf.Show(Activity.FragmentManager, "TAG");
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnDestroy()
        {
            _lv.ItemClick -= HandleItemClick;
            _tv.Click -= HandleTextViewClick;
            TelladexRepository.Instance.Language.SettingChanged -= HandleLangChanged;
            base.OnDestroy();
        }

        private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Row position indexes _list directly: 0 is stove type, 1 is levels, 2 is boost.
            var setting = _list[e.Position];
            var liste = setting.AvailableSettings.ToList();
            // The dialog shows the option values as labels, and the chosen index is mapped back to
            // a key through AvailableSettings in the callback.
            var arr = new string[liste.Count];
            for(int i=0; i<arr.Length; i++)
                arr[i] = liste[i].Value;
            // The callback gets the picked index, stores that option's key and redraws the list so
            // the row shows the new value.
            var ldf = new ListDialogFragment(AlertKind.SETUP, AlertButtonKind.CANCEL, arr, setting.CurrentSelectedSetting, null, null, null, (string)setting.KindTitle, null, null, null, index =>
            {
                setting.Value = setting.AvailableSettings.ToList()[index].Key;
                (_lv.Adapter as SettingsAdapter).NotifyDataSetChanged();
            });
            ldf.Show(Activity.FragmentManager, "TAG");
        }

        /// <summary>
        /// Rows and the prompt hold resolved text, so both are rebuilt when the language changes.
        /// </summary>
        private void HandleLangChanged(object sender, KeyValuePair<string, string> e)
        {
            (_lv.Adapter as SettingsAdapter).NotifyDataSetChanged();

            _tv.TextFormatted = FormattedTextHelper.TextWithTrailingImg(new I18nString(Texts.Intro.Page3StoveSetting,
                    "Bitte geben Sie Ihre Herdart sowie die Anzahl Stufen an:"), _tv.TextSize, CommonConsts.Images.Alerts.INFO);
        }
    }

    /// <summary>
    /// Serves the pager from a fixed, pre-built fragment list: Count is the list size, and GetItem
    /// returns the existing instance for a position rather than creating one.
    /// </summary>
    public class IntroPageAdapter : FragmentStatePagerAdapter
    {
        private List<Fragment> _frags;
        private Context _context;
        public int SelectedPosition { get; set; }

        public IntroPageAdapter(FragmentManager fm, Context c, List<Fragment> frags)
            : base(fm)
        {
            _frags = frags;
        }

        public List<Fragment> Fragments
        {
            get { return _frags; }
        }

        public override int Count
        {
            get { return _frags.Count; }
        }

        public override Fragment GetItem(int position)
        {
            return _frags[position];
        }
    }

    /// <summary>
    /// Draws a centred row of filled circles for the pager's pages, with the current page in the
    /// active colour.
    /// </summary>
    public class PageIndicatorView : View
    {
        private ViewPager _vp;
        private int _adjustStart;
        private int _adjustEnd;
        private Paint _circlePaint;
        private Paint _circlePaintActive;

        public PageIndicatorView(Context context)
            : base(context)
        {
            Initialize();
        }

        public PageIndicatorView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public PageIndicatorView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Must be called before the view draws, since OnDraw reads the pager; adjStart and adjEnd
        /// are how many leading and trailing pages get no dot.
        /// </summary>
        public void SetItems(ViewPager vp, int adjStart = 0, int adjEnd = 0)
        {
            this._vp = vp;
            this._adjustStart = adjStart;
            this._adjustEnd = adjEnd;
            // Each page change forces a redraw so the active dot moves.
            _vp.PageSelected += HandlePageSelected;
        }

        private void HandlePageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            Invalidate();
        }

        private void Initialize()
        {
            _circlePaint = new Paint(PaintFlags.AntiAlias);
            _circlePaint.SetStyle(Paint.Style.Fill);
            _circlePaint.Color = Resources.GetColor(Resource.Color.White75AlphaColor);

            _circlePaintActive = new Paint(PaintFlags.AntiAlias);
            _circlePaintActive.SetStyle(Paint.Style.Fill);
            _circlePaintActive.Color = Resources.GetColor(Resource.Color.LightMainBlue);
        }

        /// <summary>
        /// Removes the PageSelected handler added in SetItems.
        /// </summary>
        public override void DestroyDrawingCache()
        {
            base.DestroyDrawingCache();
            _vp.PageSelected -= HandlePageSelected;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // Sizes scale with view height: a 60-pixel-high view gives a radius of 10 and centre
            // spacing of 50.
            var radius = Height / 6f;
            var hCenter = Width / 2f;
            var vCenter = Height / 2f;
            var spacing = radius * 5f; //distance between circle center circle center
            // The first dot is placed so that len-1 gaps are centred on hCenter; with 5 dots and a
            // spacing of 50, they sit from centre-100 to centre+100.
            var startPos = hCenter - spacing * (_vp.Adapter.Count - _adjustStart - _adjustEnd - 1) / 2f;
            var len = _vp.Adapter.Count - _adjustStart - _adjustEnd;
            // Nothing is drawn on the left-out pages. With 7 pages and adjustments of 1 and 1,
            // page 0 fails the first test and page 6 fails the second (6-1 > 4).
            if (_vp.CurrentItem <= _adjustStart - 1 || _vp.CurrentItem - _adjustEnd > len - 1)
                return;
            for (int i = 0; i < len; i++)
            {
                // Dot i stands for page i+_adjustStart, so page 3 lights dot 2.
                if (i+_adjustStart == _vp.CurrentItem)
                    canvas.DrawCircle(startPos + spacing * i, vCenter, radius, _circlePaintActive);
                else
                    canvas.DrawCircle(startPos + spacing * i, vCenter, radius, _circlePaint);
            }
        }
    }
}

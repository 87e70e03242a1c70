/*
 * Shows an intro page where the user chooses whether anonymous usage statistics may be collected.
 * OnCreateView fills a text view with a localized heading and a trailing info icon, and binds a
 * list to the repository's AllowUsageStatistics setting. Tapping a row stores that option's key,
 * and tapping the text opens an explanatory dialog. The fragment listens for language changes from
 * OnCreate until OnDestroy and then refreshes both the text and the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Telladex.DataAccess;
using Telladex.Core;
using Android.Graphics.Drawables;
using Telladex.Core.I18n;
using Android.Graphics;
using Android.Text;
using Android.Content;
namespace SolbeNor
{
    public class AllowUsageStatsPage : Android.Support.V4.App.Fragment
    {
        ListView _lv;
        TextView _tv;

        /// <summary>
        /// Needs _tv to be assigned already, so it runs only after the view has been inflated. It
        /// passes the current text size and the info icon name to the helper along with the
        /// localized text.
        /// </summary>
        void SetText()
        {
            _tv.TextFormatted = FormattedTextHelper.TextWithTrailingImg(
                (string)new I18nString(Texts.Intro.Page7UsageStats, "Erfassung von anonymisierten Nutzungsdaten:", new object[0]),
                _tv.TextSize, CommonConsts.Images.Alerts.INFO);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            TelladexRepository.Instance.Language.SettingChanged += HandleLangChanged;
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.IntroPageTextOptionsTemplateView, container, false);
            _tv = view.FindViewById<TextView>(Resource.Id.IntroTextPageTextView);
            SetText();
            _tv.Click += HandleTextViewClick;
            _lv = view.FindViewById<ListView>(Resource.Id.IntroTextPageListView);
            // The adapter gets the same AvailableSettings sequence that HandleItemClick indexes,
            // so a row position maps to the option at that position.
            _lv.Adapter = new SettingEntryAdapter(Activity, TelladexRepository.Instance.AllowUsageStatistics, TelladexRepository.Instance.AllowUsageStatistics.AvailableSettings.ToList());
            _lv.OverScrollMode = OverScrollMode.Never;
            _lv.ItemClick += HandleItemClick;

            return view;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The handlers are detached here because the language setting lives in the repository
            // singleton, which would otherwise keep calling this fragment.
            _lv.ItemClick -= HandleItemClick;
            _tv.Click -= HandleTextViewClick;
            TelladexRepository.Instance.Language.SettingChanged -= HandleLangChanged;
        }

        void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Example: tapping the second row gives Position 1, so the key of the second available
            // setting becomes the value. The list is then redrawn so the new selection shows.
            TelladexRepository.Instance.AllowUsageStatistics.Value = TelladexRepository.Instance.AllowUsageStatistics.AvailableSettings.ToList()[e.Position].Key;
            (_lv.Adapter as SettingEntryAdapter).NotifyDataSetChanged();
        }

        void HandleTextViewClick(object sender, EventArgs e)
        {
            var alert = new TextDialogFragment(AlertKind.INFO, AlertButtonKind.OK,
                (string)new I18nString(Texts.Intro.Page7UsageStatsAlert,
                    "Um das Produkt weiter zu optimieren, würde es uns sehr freuen, wenn Sie bei der Erfassung von anonymisierten Nutzungsdaten teilnehmen würden. Die Daten werden ausschliesslich zur Weiterentwicklung des Apps verwendet.", new object[0]),
                null, null, null, null, null, null, "");
            alert.Show(Activity.FragmentManager, "TAG");
        }

        void HandleLangChanged(object sender, KeyValuePair<string, string> e)
        {
            (_lv.Adapter as SettingEntryAdapter).NotifyDataSetChanged();
            SetText();

        }
    }
}

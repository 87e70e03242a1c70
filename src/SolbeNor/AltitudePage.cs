/*
 * Shows the intro page where the user sets the current altitude. The heading is built by hand from
 * localized HTML plus an info icon, and tapping it opens an explanatory dialog. The list holds one
 * row, the repository's Altitude setting. Tapping that row opens a choice dialog whose callback
 * writes the chosen key back and refreshes the row. Language changes are subscribed in OnCreate
 * and removed in OnDestroy, and each one redraws both the text and the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Telladex.Core;
using Telladex.DataAccess;
using Android.Text;
using Android.Text.Style;
using Java.Lang;
using Android.Graphics;
using Telladex.Models;

using Android.Graphics.Drawables;
using Telladex.Core.I18n;
using Android.Support.V4.App;
namespace SolbeNor
{
    public class AltitudePage : Android.Support.V4.App.Fragment
    {
        ListView _lv;
        TextView _tv;
        /// <summary>
        /// Holds only the Altitude setting. HandleItemClick reads the tapped row from this list, so
        /// its order must match the adapter's.
        /// </summary>
        List<SettingKindDict> _list;

        void SetText()
        {
            var span = new SpannableStringBuilder();
            var pre = Android.Text.Html.FromHtml((string)new I18nString(Texts.Intro.Page4AltitudeSetting,
                "Geben Sie bitte Ihre aktuelle Meereshöhe an, um den ungefähren Atmosphärendruck zu bestimmen:", new object[0]));
            span.Append(pre, 0, pre.Length());
            // Three spaces are appended, and the image span below covers only the last one,
            // leaving two spaces between the text and the icon.
            span.Append("   ");
            Drawable img = ResourceGen.GetDrawableByName(CommonConsts.Images.Alerts.INFO);
            // The icon is drawn square at 1.2 times the text size: with a TextSize of 40 px it
            // gets bounds of 48 by 48.
            img.Bounds = new Rect(0, 0, (int)(_tv.TextSize * 1.2f), (int)(_tv.TextSize * 1.2f));

            span.SetSpan(new ImageSpan(img), span.Length() - 1, span.Length(), 0);
            _tv.TextFormatted = span;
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
            _list = new List<SettingKindDict>() { TelladexRepository.Instance.Altitude };
            _lv.Adapter = new SettingsAdapter(Activity, _list, false);
            _lv.OverScrollMode = OverScrollMode.Never;
            _lv.ItemClick += HandleItemClick;

            return view;
        }

        void HandleTextViewClick(object sender, EventArgs e)
        {
            var alert = new TextDialogFragment(AlertKind.INFO, AlertButtonKind.OK,
                (string)new I18nString(Texts.Intro.Page4AltitudeSettingAlert,
                    "Um Ihnen ein optimales Kochergebnis zu bieten, wird der Atmosphärendruck für die Kontrollierung des Kochvorgangs gebraucht.<br/><br/>Die Bestimmung der aktuellen Meereshöhe kann auch automatisch über Ihre momentane Position geschehen. Ihr Standort wird auschliesslich zu diesem Zweck verwendet.", new object[0]),
                null, null, null, null, null, null, "");
            alert.Show(Activity.FragmentManager, "TAG");
        }

        public override void OnDestroy()
        {
            _lv.ItemClick -= HandleItemClick;
            _tv.Click -= HandleTextViewClick;
            TelladexRepository.Instance.Language.SettingChanged -= HandleLangChanged;
            base.OnDestroy();
        }

        void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var setting = _list[e.Position];
            // The display strings come from each option's Value in AvailableSettings order, so the
            // index picked in the dialog equals a position in this same list.
            var availableSettings = setting.AvailableSettings.ToList();
            var displayValues = new string[availableSettings.Count];
            for (int i = 0; i < displayValues.Length; i++)
            {
                displayValues[i] = (string)availableSettings[i].Value;
            }
            var dialogFrag = new ListDialogFragment(AlertKind.SETUP, AlertButtonKind.CANCEL,
                displayValues, setting.CurrentSelectedSetting,
                null, null, null, setting.KindTitle, null, null, null,
                (index) =>
                {
                    // Maps the picked index back to the option's Key; for index 2, the third
                    // option's key becomes the setting's value. The sequence is turned into a list
                    // again here, so it has to yield the same order each time.
                    setting.Value = setting.AvailableSettings.ToList()[index].Key;
                    (_lv.Adapter as SettingsAdapter).NotifyDataSetChanged();
                });
            dialogFrag.Show(Activity.FragmentManager, "TAG");
        }

        void HandleLangChanged(object sender, KeyValuePair<string, string> e)
        {
            (_lv.Adapter as SettingsAdapter).NotifyDataSetChanged();
            SetText();
        }
    }
}

/*
 * Shows one localized HTML text as an intro page and redraws it when the language setting changes.
 */
using Android.OS;

using Android.Views;
using Android.Widget;
using Telladex.Core;
using Telladex.Core.I18n;
using Telladex.DataAccess;
using Android.Support.V4.App;
using Android.Graphics;

namespace SolbeNor
{
    public class IntroTextPage : Android.Support.V4.App.Fragment
    {
        TextView _tv;
        I18nString _introText;
        /// <summary>
        /// Leaves _introText null, so a page made this way shows no text.
        /// </summary>
        public IntroTextPage()
        {
        }

        public IntroTextPage(I18nString text)
        {
            this._introText = text;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Retaining the instance keeps _introText across configuration changes. A fragment
            // recreated through the parameterless constructor would have no text and would show an
            // empty view.
            base.RetainInstance = true;
            TelladexRepository.Instance.Language.SettingChanged += HandleLangChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.IntroPageTextTemplateView, container, false);
            _tv = view.FindViewById<TextView>(Resource.Id.IntroPageTextView);
            if (_introText != null)
                _tv.TextFormatted = Android.Text.Html.FromHtml(_introText);

            return view;
        }

        public override void OnDestroy()
        {
            TelladexRepository.Instance.Language.SettingChanged -= HandleLangChanged;
            base.OnDestroy();
        }

        void HandleLangChanged(object sender, System.Collections.Generic.KeyValuePair<string, string> e)
        {
            // Converting _introText again picks up the newly selected language for the same text
            // key; a page made without text stays empty, as in OnCreateView.
            if (_introText != null)
                _tv.TextFormatted = Android.Text.Html.FromHtml(_introText);
        }
    }
}

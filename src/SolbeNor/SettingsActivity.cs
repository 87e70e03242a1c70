/*
 * Settings screen whose content comes from the Settings layout. Its localized title is set in
 * OnResume, so it is applied again each time the screen returns to the foreground.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Telladex.DataAccess;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.Communication;
using Telladex.Models;
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;

namespace SolbeNor
{
    [Activity(Theme = "@style/ThemeDetail", ParentActivity=typeof(MainActivity))]
	public class SettingsActivity : BaseDetailActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Settings);
            Init();



        }


        protected override void OnResume()
        {
            base.OnResume();
            SetTitleText (new I18nString(General.Settings, "Einstellungen"));
        }
    }

}

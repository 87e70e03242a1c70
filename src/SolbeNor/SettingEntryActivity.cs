/*
 * Shows one settings entry chosen by list position. The SETTING_POS intent extra indexes
 * StoredMainSettings.AllSettings and defaults to 0 when missing. The entry's title and image fill
 * the header, the image view and the screen title.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Telladex.DataAccess;
using Telladex.Core;
using Telladex.Models;

namespace SolbeNor
{
    [Activity(Theme = "@style/ThemeDetail", ParentActivity=typeof(SettingsActivity))]
	public class SettingEntryActivity : BaseDetailActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SettingEntry);
            Init();
            int idx = Intent.GetIntExtra(SettingsListFragment.SETTING_POS,0);
            SettingKindDict e = TelladexRepository.Instance.StoredMainSettings.AllSettings[idx];
            var header = FindViewById<TextView>(Resource.Id.txtSettingEntryHeader);
            var img = FindViewById<ImageView>(Resource.Id.figureSettingEntry);
            // The header shows the title upper-cased, while the screen title keeps its original
            // form.
            header.Text = e.KindTitle.ToString().ToUpper();
			img.SetImageDrawable(ResourceGen.GetDrawableByName(e.KindImagePath));
			SetTitleText (e.KindTitle);

        }
    }
}

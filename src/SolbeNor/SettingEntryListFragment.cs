/*
 * Shows the choices of one main setting, chosen by a position passed in the starting intent. A tap
 * stores the chosen key and closes the activity with a short fade.
 */
#region

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Telladex.DataAccess;
#endregion
using System.Linq;

namespace SolbeNor
{
    public class SettingEntryListFragment : ListFragment
    {
        Telladex.Models.SettingKindDict _entry;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Falls back to 0, the first setting, when the intent carries no position.
            var pos = Activity.Intent.GetIntExtra(SettingsListFragment.SETTING_POS, 0);
            _entry = TelladexRepository.Instance.StoredMainSettings.AllSettings[pos];
            ListAdapter = new SettingEntryAdapter(Activity, _entry, _entry.AvailableSettings.ToList());
        }
        
        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            base.OnListItemClick(l, v, position, id);
            // The tapped position maps into a new list built from AvailableSettings, which is in
            // the same order as the adapter's list from OnCreate.
            _entry.Value = _entry.AvailableSettings.ToList()[position].Key;

            Activity.Finish();
            Activity.OverridePendingTransition(Resource.Animation.alphachangeshort_part1, Resource.Animation.alphachangeshort_part2);
        }
    }
}

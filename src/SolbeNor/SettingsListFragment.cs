/*
 * Lists all main settings and lets the user change them. Tapping the device entry opens
 * SettingDeviceActivity. Any other entry opens a list dialog of its choices with the current one
 * preselected, and the chosen key is written back to the setting. From OnCreate to OnDestroy the
 * fragment listens to StoredMainSettings.SettingChanged. Each change redraws the rows on the UI
 * thread, and a change from the app language also asks UpdateCheck for an update and may offer to
 * open UpdateActivity.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.Core.I18n;
using Telladex.Core.Settings;
using Telladex.DataAccess;

#endregion

namespace SolbeNor
{
    public class SettingsListFragment : ListFragment
    {
        /// <summary>
        /// Replaced in OnViewCreated each time a view is made; the change handler redraws whichever
        /// adapter is current.
        /// </summary>
        SettingsAdapter _adapter;
        /// <summary>
        /// Intent extra key under which SettingEntryListFragment reads the position of the setting
        /// to show.
        /// </summary>
        public static readonly string SETTING_POS = "SETTING_POS";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The instance is retained across rotation, so the SettingChanged subscription survives
            // it; the adapter is made with each view, for the activity it is shown in.
            RetainInstance = true;
            TelladexRepository.Instance.StoredMainSettings.SettingChanged += HandleSettingChanged;
        }

        private void HandleSettingChanged(object sender, KeyValuePair<string, string> e)
        {

            if (Activity != null)
            {
                Activity.RunOnUiThread(async () =>
                {
                    // Redraws the rows so that the changed value title appears.
                    _adapter.NotifyDataSetChanged();

                    // Only language changes lead to an update check; other settings just redraw.
                    if (sender is AppLanguage)
                    {
                        // The event's Value string is passed to the update check.
                        var update = await UpdateCheck.IsUpdateAvailable(e.Value);

                        // The user may have left the screen while the check ran; a fragment no
                        // longer attached has no manager to show the question with.
                        if (update && Activity != null)
                        {
                            var mess = new I18nString(Texts.General.Messages.UpdateAvailable, "Es ist ein Sortiment-Update verfügbar, wollen Sie dieses runterladen?");
                            // Of the callbacks, only this one is non-null, and it starts
                            // UpdateActivity.
                            TextDialogFragment frag2 = new TextDialogFragment(AlertKind.ADVICE, AlertButtonKind.NO_YES, mess, null, null, null,
                                    () => Activity.StartActivity(typeof(UpdateActivity)), null, null, "");
                            frag2.Show(FragmentManager, "TAG");
                        }
                    }
                });
            }

        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            TelladexRepository.Instance.StoredMainSettings.SettingChanged -= HandleSettingChanged;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _adapter = new SettingsAdapter(Activity, TelladexRepository.Instance.StoredMainSettings.AllSettings, false);
            ListAdapter = _adapter;
            // The list's own divider is turned off; SettingsAdapter shows or hides a divider view
            // in each row instead.
            ListView.DividerHeight = 0;
        }

        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            base.OnListItemClick(l, v, position, id);
            // The position indexes AllSettings, the same list the adapter was built from.
            var setting = TelladexRepository.Instance.StoredMainSettings.AllSettings[position];

            DebugPrinter.WriteLine("setting: " + (string)setting.KindTitle);
            if (setting is TelladexDevice)
            {
                Intent intent = new Intent(Activity.BaseContext, typeof(SettingDeviceActivity));
                StartActivity(intent);
            }
            else
            {
                // The labels keep the order of AvailableSettings, so the index the dialog reports
                // maps back to the same entry in the chosen callback.
                var list = setting.AvailableSettings.ToList();
                string[] values = new string[list.Count];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = list[i].Value;
                }

                // CurrentSelectedSetting marks the current choice when the dialog opens.
                var frag = new ListDialogFragment(Telladex.Core.AlertKind.SETUP, Telladex.Core.AlertButtonKind.CANCEL,
                    values, setting.CurrentSelectedSetting,
                    title: setting.KindTitle,
                    chosen: (index) =>
                    {
                        // The index is resolved against a new list from AvailableSettings, which
                        // relies on that order staying unchanged while the dialog is open.
                        setting.Value = setting.AvailableSettings.ToList()[index].Key;
                    });
                frag.Show(FragmentManager, "TAG");
            }
        }
    }
}

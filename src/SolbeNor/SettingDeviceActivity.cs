/*
 * Shows the device stored in the repository, with its title as the screen title and upper-cased
 * header and its image. It also lets the user start a Bluetooth LE scan from the menu. OnCreate
 * subscribes to BLEManager state changes and OnDestroy unsubscribes. The refresh item is hidden
 * while scanning and shown again when scanning stops.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Telladex.DataAccess;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.Communication;
using Telladex.Models;
using Android.Content.PM;
using Android.Views;
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;

namespace SolbeNor
{
    [Activity(Theme = "@style/ThemeDetail", ParentActivity=typeof(SettingsActivity))]
	public class SettingDeviceActivity : BaseDetailActivity
    {
        private IMenuItem _refreshMenuItem;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SettingDevice);
            Init();

			SetTitleText (TelladexRepository.Instance.TelladexDevice.KindTitle);
            var headerDevice = FindViewById<TextView>(Resource.Id.txtSettingEntryHeader);
            var imgDevice = FindViewById<ImageView>(Resource.Id.figureSettingEntry);
            headerDevice.Text = TelladexRepository.Instance.TelladexDevice.KindTitle.ToString().ToUpper();
			imgDevice.SetImageDrawable(ResourceGen.GetDrawableByName(TelladexRepository.Instance.TelladexDevice.KindImagePath));

            BLEManager.Instance.BLEStateChange += HandleBLEStateChange;
        }


        /// <summary>
        /// Only START_SCANNING and STOP_SCANNING change visibility, and other transitions are
        /// ignored. Menu changes are made inside RunOnUiThread.
        /// </summary>
        void HandleBLEStateChange(object sender, Telladex.Communication.BLEStateEventArgs e)
        {
            RunOnUiThread(() => {
                switch (e.StateTransition)
                {
                    case BLEManager.BLE_STATE_TRANSITION.START_SCANNING:
                        _refreshMenuItem?.SetVisible(false);
                        break;
                    case BLEManager.BLE_STATE_TRANSITION.STOP_SCANNING:
                        _refreshMenuItem?.SetVisible(true);
                        break;
                }
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            BLEManager.Instance.BLEStateChange -= HandleBLEStateChange;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;


            // If Bluetooth is off, the system is asked to enable it and no scan starts. The user
            // has to tap search again once it is on.
            if (id == Resource.Id.action_search)
            {

                if (BLEManager.Instance.IsEnabled == false)
                {
                    Android.Content.Intent enableBtIntent = new Android.Content.Intent(Android.Bluetooth.BluetoothAdapter.ActionRequestEnable);
                    StartActivity(enableBtIntent);
                }
                else
                {
                    BLEManager.Instance.Scan();
                }
            }

            // The base result is returned even for the search item.
            return base.OnOptionsItemSelected(item);

        }


        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.devicemenu, menu);
            // Kept for HandleBLEStateChange, which skips a state event that comes before the menu
            // exists.
            _refreshMenuItem = menu.FindItem(Resource.Id.action_search);

			// The title is localized, with a German default text as fallback.
			_refreshMenuItem.SetTitle((string)new I18nString (General.Refresh, "Aktualisieren"));
            return base.OnCreateOptionsMenu(menu);
        }



        
    }
}

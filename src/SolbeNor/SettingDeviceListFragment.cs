/*
 * Hosts the device list and owns the row list shared with SettingDeviceAdapter. BuildList fills
 * that list from the repository's discovered and stored devices, and the list is rebuilt whenever
 * devices are found, a row is picked or the adapter asks through Reload. Repository and BLE
 * manager events are subscribed in OnCreate and unsubscribed in OnDestroy, and each handler moves
 * onto the UI thread before touching the adapter. Scan start and stop events only toggle the
 * header spinner.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Java.Lang;
using Android.Support.V4.View;
using Telladex.DataAccess;
using Telladex.Models.SQLiteTables;
using Telladex.Communication;
using Android.App;
using Telladex.Core;
using static Telladex.Core.I18n.Texts;
using Telladex.Core.I18n;

namespace SolbeNor
{
	/// <summary>
	/// Mit dieser Fragment wird der "Settings Modal" für den Verbindungsaufbeau/Gerätesuche geladen
	/// </summary>
	public class SettingDeviceListFragment : ListFragment
	{
		/// <summary>
		/// Row list handed to the adapter; OnListItemClick indexes into it directly by position.
		/// </summary>
		List<KeyValuePair<SettingDeviceAdapter.RowType, object>> _list;
		SettingDeviceAdapter _adapter;

		public SettingDeviceListFragment()
		{

		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			_list = new List<KeyValuePair<SettingDeviceAdapter.RowType, object>>();

			// The adapter must exist before BuildList, which adds rows to it.
			_adapter = new SettingDeviceAdapter(this, _list);

			BuildList();

			ListAdapter = _adapter;

			// Subscribed here and removed in OnDestroy; without the removal the singletons would
			// keep calling this fragment after it is destroyed.
			TelladexRepository.Instance.FoundBLEDevicesChanged += HandleFoundBLEDevicesChanged;
			BLEManager.Instance.BLEStateChange += HandleBLEStateChange;
		}

		void HandleBLEStateChange (object sender, BLEStateEventArgs e)
		{
			// Events may arrive off the UI thread, and adapter changes have to be made on it.
			Activity.RunOnUiThread(() => 
				{
					// Other transitions are ignored.
					switch (e.StateTransition)
					{
						case BLEManager.BLE_STATE_TRANSITION.START_SCANNING:
							_adapter.ProgressVisibility(true);
							break;
						case BLEManager.BLE_STATE_TRANSITION.STOP_SCANNING:
							_adapter.ProgressVisibility(false);
							break;
					}			
				});
		}

		void HandleFoundBLEDevicesChanged (object sender, BLEDevice e)
		{
			Activity.RunOnUiThread(() => 
				{
					BuildList();
				});
		}

		public void Reload()
		{
			// Called from the adapter's delete callback; moves the rebuild to the UI thread like
			// the event handlers do.
			Activity.RunOnUiThread(() => 
			{
				BuildList();
			});
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			TelladexRepository.Instance.FoundBLEDevicesChanged -= HandleFoundBLEDevicesChanged;
			BLEManager.Instance.BLEStateChange -= HandleBLEStateChange;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// Removes the dividers between rows.
			ListView.DividerHeight = 0;
		}

		public override void OnListItemClick(ListView l, View v, int position, long id)
		{
			base.OnListItemClick(l, v, position, id);

			// Header rows hold strings, so clicks on them do nothing.
			if (_list[position].Value is BLEDevice)
			{
				BLEDevice dev = (BLEDevice)_list[position].Value;

				//Push it into the DB
				TelladexRepository.Instance.StoreOrUpdateBLEDevice(dev);

				//Set it as active telladex
				TelladexRepository.Instance.TelladexDevice.Value = dev.PeripheralIdentifier;

				// Rebuilds the list so the check mark and settings button reflect the new stored
				// and selected state.
				BuildList();
			}
		}

		void BuildList()
		{
			//Alles löschen
			_adapter.Clear();
			// Both are cleared and then filled in the same order, keeping adapter positions and
			// _list positions aligned.
			_list.Clear();

			//Gefundene Geräte
			_adapter.Add(new KeyValuePair<SettingDeviceAdapter.RowType, object>(SettingDeviceAdapter.RowType.HEADER_DISCOVERED, new I18nString (General.GeneralSettings.DevicesActive, "Eingeschaltet:").ToString()));
			_list.Add(new KeyValuePair<SettingDeviceAdapter.RowType, object>(SettingDeviceAdapter.RowType.HEADER_DISCOVERED, new I18nString (General.GeneralSettings.DevicesActive, "Eingeschaltet:").ToString()));

			// Discovered devices are listed in repository order under the first header.
			foreach (BLEDevice dev in TelladexRepository.Instance.DiscoveredDevices)
			{
				_adapter.Add(new KeyValuePair<SettingDeviceAdapter.RowType, object>(SettingDeviceAdapter.RowType.ENTRY_DISCOVERED, dev));
				_list.Add(new KeyValuePair<SettingDeviceAdapter.RowType, object>(SettingDeviceAdapter.RowType.ENTRY_DISCOVERED, dev));
			}

			//Gespeicherte geräte
			_adapter.Add(new KeyValuePair<SettingDeviceAdapter.RowType, object> (SettingDeviceAdapter.RowType.HEADER_SAVED, new I18nString (General.GeneralSettings.DevicesSaved, "Gespeichert:").ToString()));
			_list.Add(new KeyValuePair<SettingDeviceAdapter.RowType, object> (SettingDeviceAdapter.RowType.HEADER_SAVED, new I18nString (General.GeneralSettings.DevicesSaved, "Gespeichert:").ToString()));

			foreach (BLEDevice dev in TelladexRepository.Instance.StoredDevices)
			{
				//Überprüfen ob das Device noch nicht gelöscht wurde
				//und ob das Device nicht bereits in den Geräten Daten steht
				if (!dev.DeviceDeleted && !TelladexRepository.Instance.DiscoveredDevices.Contains(dev))
				{
					_adapter.Add(new KeyValuePair<SettingDeviceAdapter.RowType, object>(SettingDeviceAdapter.RowType.ENTRY_SAVED, dev));
					_list.Add(new KeyValuePair<SettingDeviceAdapter.RowType, object>(SettingDeviceAdapter.RowType.ENTRY_SAVED, dev));
				}
			}
		}
	}
}

/*
 * Renders the device-selection list as a mix of header rows and device rows. Each row's kind and
 * payload come from a list of pairs that the owning SettingDeviceListFragment fills and passes in
 * by reference. Header rows show a title string, and the discovered header also shows a progress
 * spinner whose visibility ProgressVisibility sets before forcing a redraw. Device rows show the
 * device's custom name, a check mark for the selected device and, for stored undeleted devices, a
 * settings button. That button opens a text-input dialog whose callbacks rename the device, or
 * delete it and ask the fragment to rebuild the list.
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
using Android.App;
using Telladex.Core;
using static Telladex.Core.I18n.Texts;
using Telladex.Core.I18n;
using Telladex.Models.SQLiteTables;

namespace SolbeNor
{
	/// <summary>
	/// Adapter für den Geräte-Auswahl/Verbindunsaufbau Dialog
	/// </summary>
	public class SettingDeviceAdapter : ArrayAdapter<KeyValuePair<SettingDeviceAdapter.RowType, object>>
	{
		/// <summary>
		/// Row kinds. The two HEADER kinds pair with a title string and the two ENTRY kinds with a
		/// BLEDevice, and GetView casts the value to match.
		/// </summary>
		public enum RowType
		{
			HEADER_DISCOVERED,
			HEADER_SAVED,
			ENTRY_DISCOVERED,
			ENTRY_SAVED
		}

		SettingDeviceListFragment _list;
		Activity _activity;
		/// <summary>
		/// Same list object the fragment rebuilds, so positions here match the fragment's
		/// positions.
		/// </summary>
		List<KeyValuePair<RowType, object>> _values;

		/// <summary>
		/// Kept across redraws so every newly inflated discovered header picks up the current
		/// scanning state.
		/// </summary>
		ViewStates _progressBarVisibility = ViewStates.Gone;

		public SettingDeviceAdapter(SettingDeviceListFragment l, List<KeyValuePair<RowType, object>> vals) : base(l.Activity, Resource.Layout.EntryListSetup, vals)
		{
			_values = vals;
			_activity = l.Activity;
			_list = l;
		}

		public void ProgressVisibility(bool v)
		{
			if (v)
			{
				_progressBarVisibility = ViewStates.Visible;
			}
			else
			{
				_progressBarVisibility = ViewStates.Gone;
			}

			// A redraw is needed because the spinner visibility is only applied when GetView
			// inflates a header row.
			NotifyDataSetChanged();
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View ret_view;
			TextView t_v;

			// Every call inflates a fresh view instead of reusing convertView, so the settings
			// click handler below is attached only once per view.
			switch (_values[position].Key)
			{
				case RowType.HEADER_DISCOVERED:
					//Bei der Zeile "Connect Devices"
					ret_view = _activity.LayoutInflater.Inflate(Resource.Layout.HeaderListSetup, parent, false);

					var progress = ret_view.FindViewById<ProgressBar>(Resource.Id.settingsHeaderProgress);
					progress.Visibility = _progressBarVisibility;

					t_v = ret_view.FindViewById<TextView>(Resource.Id.settingsHeaderTitle);
					t_v.Text = (string)_values[position].Value;

					// Header rows carry no click listener.
					ret_view.SetOnClickListener(null);
					break;
				
				case RowType.HEADER_SAVED:
					//Bei der Zeile "Connect Devices"
					ret_view = _activity.LayoutInflater.Inflate(Resource.Layout.HeaderListSetup, parent, false);

					t_v = ret_view.FindViewById<TextView>(Resource.Id.settingsHeaderTitle);
					t_v.Text = (string)_values[position].Value;

					ret_view.SetOnClickListener(null);
					break;

				case RowType.ENTRY_DISCOVERED:
				case RowType.ENTRY_SAVED:
					BLEDevice dev = (BLEDevice)_values[position].Value;

					//Bei einem Gerät
					ret_view = _activity.LayoutInflater.Inflate(Resource.Layout.EntryListSetup, parent, false);

					t_v = ret_view.FindViewById<TextView>(Resource.Id.settingsEntryTitle);

					// The settings button gets an image and handler only for devices that are
					// stored and not flagged as deleted; other device rows get no click handler on
					// it.
					if (TelladexRepository.Instance.StoredDevices.Contains(dev) && !dev.DeviceDeleted)
					{
						//ist in den gespeicherten Geräten enhalten
						//ImageButton hinzufügen
						var button = ret_view.FindViewById<ImageButton> (Resource.Id.settingsEntryButton);
						button.SetImageDrawable (ResourceGen.GetDrawableByName(CommonConsts.Images.SETTINGS));
						// The handler resolves the captured position against _values at click
						// time, so it acts on whatever row sits at that index then.
						button.Click += (sender, e) => {
							HandleDevSettingClicked(position);
						};

						button.Tag = position;
					}

					t_v.Text = (_values[position].Value as BLEDevice).PeripheralCustomName;

					// The check mark goes to the row whose identifier equals the selected-device
					// setting value.
					if (TelladexRepository.Instance.TelladexDevice.Value == dev.PeripheralIdentifier)
					{
						//ausgewähltes Device
						var checkimg = ret_view.FindViewById<ImageView>(Resource.Id.settingsEntryCheck);
						checkimg.SetImageDrawable(ResourceGen.GetDrawableByName(CommonConsts.Images.HOOK));
					}
					break;

				default:
					ret_view = null;
					break;
			}

			return ret_view;
		}

		void HandleDevSettingClicked(int pos)
		{
			var dev = _values [pos].Value as BLEDevice;

			// The dialog is prefilled with the device's custom name and has OK and delete buttons;
			// the delete callback and the text callback below are passed by position.
			TextInputDialogFragment tinp = new TextInputDialogFragment (AlertKind.SETUP, AlertButtonKind.CANCEL_OK, "Name", dev.PeripheralCustomName,
			null, 
			(string)new I18nString (General.OK, "OK"),
			(string)new I18nString (General.Delete, "Löschen"),
			null,
			null,
			() => {//Löschen callback
				// Removes the stored device and its entry in the selected-device setting, then
				// rebuilds the whole list because rows disappear.
				TelladexRepository.Instance.RemoveBLEDevice(dev.PeripheralIdentifier);
				TelladexRepository.Instance.TelladexDevice.RemoveSettingValue(dev.PeripheralIdentifier);

				//Listupdate
				_list.Reload();
			}, 
			null,
			(t) => {
				// Renaming changes the setting entry's title for this identifier; only a redraw
				// follows because the row structure is unchanged.
				TelladexRepository.Instance.TelladexDevice.RenameValueTitle(dev.PeripheralIdentifier, new I18nString(t));
				NotifyDataSetChanged();
			});

			tinp.Show (_activity.FragmentManager, "TAG");
		}
	}
}

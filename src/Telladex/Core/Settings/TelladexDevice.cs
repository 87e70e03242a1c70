/*
 * Device setting whose choices are passed in by the caller, usually built by LoadBluetoothDevices
 * from stored Bluetooth devices. Removing or renaming a choice first updates the in-memory list
 * through the base class, then applies the same change to the stored device in TelladexRepository.
 */
using System.Collections.Generic;
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;
using Telladex.Models;
using Telladex.DataAccess;
using Telladex.Models.SQLiteTables;

namespace Telladex.Core.Settings
{
    public class TelladexDevice : SettingKindDict
    {
        public TelladexDevice(Dictionary<string, I18nString> valueList, string value)
            : base(valueList, new KeyValuePair<string, string>(typeof(TelladexDevice).ToString(), value), Title, CommonConsts.Images.Settings.DEVICE)
        { }

        static I18nString Title
        {
            get { return new I18nString(() => General.GeneralSettings.Devices(), "Geräte"); }
        }

        public static Dictionary<string, I18nString> LoadBluetoothDevices(IList<BLEDevice> list)
        {
            var devices = new Dictionary<string, I18nString>();
            foreach (BLEDevice device in list)
            {
                // Devices marked deleted are skipped; the peripheral identifier is the key and the
                // custom name is the label, and a repeated identifier makes Add throw.
                if (!device.DeviceDeleted)
                    devices.Add(device.PeripheralIdentifier, new I18nString(device.PeripheralCustomName));
            }
            return devices;
        }

        public override void RemoveSettingValue(string key)
        {
            base.RemoveSettingValue(key);
            // The same key is used as the peripheral identifier when the stored device is removed.
            TelladexRepository.Instance.RemoveBLEDevice(key);
        }

        public override void RenameValueTitle(string key, I18nString title)
        {
            base.RenameValueTitle(key, title);
            // The title is cast to string so the stored device gets the plain text name.
            TelladexRepository.Instance.RenameBLEDevice(key, (string)title);
        }
    }
}
